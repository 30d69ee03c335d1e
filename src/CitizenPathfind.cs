/*
 * Runs queued citizen pathfinding requests on a dedicated thread, one request at a time, by
 * splitting each into parts and feeding those parts in order to a single routine instance. The
 * main thread releases the worker once per fixed update through a throttle event, and AddRequest
 * wakes it when it is idle with an empty queue. In each pass the worker keeps advancing the
 * routine until it either needs another frame or runs out of work. When the last part of a request
 * completes, the pool is told the request is finished and the next one can be selected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SeltaVel.Core.Threading;
using SeltaVel.Core.Timing;
using SeltaVel.Pathfinding.Internal;
using SeltaVel.Pathfinding.Requests;

namespace SeltaVel.Pathfinding
{
    public class CitizenPathfind : DedicatedThread, ICitizenPathfindUser
    {
        /// <summary>
        /// Private, so the only way in is the lazy Instance property; construction hooks the
        /// scene-change and fixed-update events that drive the thread.
        /// </summary>
        private CitizenPathfind() : base("Citizen pathfind")
        {
            GameEvents.SceneChange.RegWithEvent(OnSceneChanged);
            GameEvents.PrePreFixedUpdateEvent.RegWithEvent(MainThreadFixedUpdate);
        }

        /// <summary>
        /// Clearing _instance lets a later Instance access build a fresh object with new event
        /// registrations.
        /// </summary>
        protected override void TearDown()
        {
            base.TearDown();
            _instance = null;

            GameEvents.SceneChange.UnregWithEvent(OnSceneChanged);
            GameEvents.PrePreFixedUpdateEvent.UnregWithEvent(MainThreadFixedUpdate);
        }

        private static CitizenPathfind _instance = null;

        /// <summary>
        /// Set from the main thread once per fixed update; being auto-reset, several sets before
        /// the worker waits still release only one pass.
        /// </summary>
        private readonly AutoResetEvent _throttleWaitHandle = new AutoResetEvent(false);
        
        public static int PathfindIteration = 0;

        public static ICitizenPathfindUser Instance => _instance ?? (_instance = new CitizenPathfind());

        public IPathfindingRequestPool<CitizenPathfindingRequest> RequestPool = new PathfindingRequestPool<CitizenPathfindingRequest>();

        private CitizenPathfindRoutineInstance InstanceOne = new CitizenPathfindRoutineInstance();

        /// <summary>
        /// The first entry is always the part the routine instance is running; later entries wait
        /// their turn.
        /// </summary>
        private List<CitizenPathfindingRequestPart> _partsOfCurrentOne = new List<CitizenPathfindingRequestPart>();



        public void OnSceneChanged()
        {
            // Drops queued and current requests when the scene changes.
            RequestPool.Clear();
        }



        private void MainThreadFixedUpdate(ITimeStep dt)
        {
            _throttleWaitHandle.Set();
        }

        void ICitizenPathfindUser.AddRequest(CitizenPathfindingRequest newRequest)
        {
            RequestPool.Add(newRequest);
            // Wakes the worker if it is blocked on the base wait handle because the queue was
            // empty.
            WaitHandle.Set();
        }
        
        protected override void Update()
        {
            // Throttles the worker to at most one pass per release of this handle.
            _throttleWaitHandle.WaitOne();
            
            bool go = true;
            while (go)
            {
                if (InstanceOne.IsRunning)
                {
                    // A true result is treated as the current part having finished; false means it
                    // needs more frames, so the pass ends and resumes after the next throttle
                    // release.
                    if (InstanceOne.FixedUpdate())
                    {
                        // Drops the finished part so the next one, if any, moves to the front.
                        _partsOfCurrentOne.RemoveAt(0);
                        if (_partsOfCurrentOne.Count == 0)
                        {
                            RequestPool.Finished();
                        }
                        else
                        {
                            InstanceOne.StartPathfinding(_partsOfCurrentOne.FirstOrDefault());
                        }
                    }
                    else
                    {
                        go = false;
                    }
                }
                else if (RequestPool.QueueCountIncCurrent > 0)
                {
                    RequestPool.SelectNew();

                    // SplitIntoParts reports the real number of parts through count, which extends
                    // the loop; e.g. if the first call sets count to 3, parts 0, 1 and 2 are
                    // added.
                    int count = 1;
                    for (int i = 0; i < count; ++i)
                    {
                        _partsOfCurrentOne.Add(RequestPool.CopyOfCurrent.SplitIntoParts(i, out count));
                    }

                    // The loop continues after this, so the first part is advanced in the same
                    // pass.
                    InstanceOne.StartPathfinding(_partsOfCurrentOne.FirstOrDefault());
                }
                else
                {
                    go = false;
                    // Nothing queued: sleeps until AddRequest sets the base wait handle.
                    WaitHandle.WaitOne();
                }
            }
        }
    }
}
