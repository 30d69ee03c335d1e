using SeltaVel.Pathfinding.Nodes;

namespace SeltaVel.Pathfinding.Requests.NodeManagers
{
    public partial class TerrainNodeManager : NodeManager<TerrainNodeExternal, TerrainPathfindRequest>
    {
    }
}
