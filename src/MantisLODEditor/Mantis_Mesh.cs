/*
 * Holds a mesh with its index, uuid, original triangle arrays and output triangle buffer; the
 * constructor starts index at -1.
 */
using UnityEngine;

namespace MantisLODEditor {
    public class Mantis_Mesh {
        public Mesh mesh;
        public int index;
        public string uuid;

        public int[][] origin_triangles;
        public int[] out_triangles;
        public int out_count;

        public Mantis_Mesh ()
        {
            index = -1;
            uuid = null;
            out_count = 0;
        }
    }
}
