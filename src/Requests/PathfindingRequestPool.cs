/*
 * Queues pathfinding requests, at most one per UniqueObject, and gives a worker a private copy of
 * the front one. SelectNew copies the front request while locking it and resolves the copy's
 * nodes. The original stays queued until Finished removes it, so QueueCountIncCurrent includes the
 * request in progress, and a new request for the same object is ignored meanwhile.
 */
using System.Collections.Generic;

namespace SeltaVel.Pathfinding.Requests
{
    public class PathfindingRequestPool<T> : IPathfindingRequestPool<T> where T : class, IPathfindingRequest
    {
        private readonly List<T> _requests = new List<T>();

        private T _currentRequestReference;

        public T CopyOfCurrent { get; private set; }

        private readonly object _lock = new object();


        public PathfindingRequestPool()
        {
            _currentRequestReference = null;
        }

        public int QueueCountIncCurrent => _requests.Count;

        public void Add(T newRequest)
        {
            lock (_lock)
            {
                for (var i = 0; i < _requests.Count; i++)
                {
                    // UniqueObject is typed as object, so == compares by reference. A duplicate is
                    // dropped and does not replace the queued request.
                    if (_requests[i].UniqueObject == newRequest.UniqueObject)
                    {
                        return;
                    }
                }

                _requests.Add(newRequest);
            }
        }


        public void Clear()
        {
            lock (_lock)
            {
                _requests.Clear();
            }
        }


        public bool SelectNew()
        {
            lock (_lock)
            {
                if (QueueCountIncCurrent > 0)
                {
                    _currentRequestReference = _requests[0];

                    // Locks the request object itself while copying, so other code locking on the
                    // same request waits until the copy is taken.
                    lock (_currentRequestReference)
                    {
                        CopyOfCurrent = _currentRequestReference.DeepCopy() as T;

                        CopyOfCurrent.CalculateNodes();
                    }

                    return true;
                }

                return false;
            }
        }
        
        public void Finished()
        {
            lock (_lock)
            {
                _requests.Remove(_currentRequestReference);
            }

            _currentRequestReference = null;
            CopyOfCurrent = null;
        }
    }
}
