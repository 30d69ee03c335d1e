/*
 * Base for pathfinding requests: keeps an identifying object given at construction and leaves deep
 * copying and node calculation to subclasses.
 */
namespace SeltaVel.Pathfinding.Requests
{
    public abstract class AbstractPathfindingRequest : IPathfindingRequest
    {
        public object UniqueObject { get; private set; }

        protected AbstractPathfindingRequest(object uniqueObject)
        {
            UniqueObject = uniqueObject;
        }
        
        public abstract IPathfindingRequest DeepCopy();

        public abstract void CalculateNodes();
        
    }
}
