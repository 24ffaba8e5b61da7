// Stand-in for namespaces that src imports but never uses (Terrain-To-Mesh in MenuManager.cs, the one in Bullet.cs, UnityEngine.Serialization in Shooter.cs).
namespace VacuumShaders.TerrainToMesh { }
namespace SelvivioScripts { }
namespace UnityEngine.Serialization { }
