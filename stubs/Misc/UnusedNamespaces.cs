// Stand-in for asset namespaces that src imports but never uses (Terrain-To-Mesh in MenuManager.cs, the one in Bullet.cs).
namespace VacuumShaders.TerrainToMesh { }
namespace SelvivioScripts { }
