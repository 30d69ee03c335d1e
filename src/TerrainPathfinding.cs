/*
 * Runs a grid A* search for terrain-bound agents, normally on a dedicated thread and optionally on
 * the main thread. Requests queue in a pool; each Update either seeds a new search from the
 * selected request or continues the running one, and Run performs a bounded number of expansions
 * per frame through the completion tracker. Iterate pops the best open node and tries moves near
 * its travel direction, a reverse move and a tacking move, and Position scores each with movement,
 * reverse, collision-interference and terrain costs. When the search ends, End writes the path
 * into a NavSolution and the request's node manager, marks the request finished and returns to
 * Idle.
 */
using System.Collections.Generic;
using SeltaVel.Core.HandyFlags;
using SeltaVel.Core.Logger;
using SeltaVel.Core.Timing;
using SeltaVel.Core.Threading;
using SeltaVel.Pathfinding.Nodes;
using SeltaVel.Pathfinding.Grids;
using System;
using System.Threading;
using SeltaVel.Core.Enumerations;
using SeltaVel.Core.Help;
using SeltaVel.Core.ObjectPooling.Concurrency.ReallySimple;
using SeltaVel.Core.Types;
using SeltaVel.Pathfinding.Agents;
using SeltaVel.Pathfinding.Internal;
using SeltaVel.Pathfinding.Requests;
using SeltaVel.Profiling;
using SeltaVel.Profiling.ProfileTypes;

namespace SeltaVel.Pathfinding
{
    public class TerrainPathfinding : DedicatedThread, ITerrainPathfindUser
    {
        /// <summary>
        /// Capacity given to the node pool; Run only prints a message if more nodes than this are
        /// acquired in one search.
        /// </summary>
        private static int PoolSize       = 60000;
        private static int MaxIterations = 10000;

        /// <summary>
        /// When true, the fixed-update hook runs a search step on the main thread itself and never
        /// releases the worker's throttle.
        /// </summary>
        public static bool RunOnMainThread = false;

        private static TerrainPathfinding _instance = null;

        /// <summary>
        /// First access builds the instance, which registers its scene-change and fixed-update
        /// handlers; TearDown clears it so a later access builds a fresh one.
        /// </summary>
        public static ITerrainPathfindUser Instance =>
            _instance ?? (_instance = new TerrainPathfinding());

        //Concurrency-friendly pool
        private ReallySimpleConcurrentPool<TerrainNode> _nodePool =
            new ReallySimpleConcurrentPool<TerrainNode>(PoolSize, () => new TerrainNode());

        //Completion and open sets
        private PathfindCompletionAmbiguous<TerrainNode, int> _completion = new PathfindCompletionAmbiguous<TerrainNode, int>(MaxIterations, 100, 5f);
        /// <summary>
        /// Reset at the start of each search and seeded with the start node.
        /// </summary>
        private IOpenNodeList<TerrainNode> _open = new OpenNodeList<TerrainNode, int>(); 
            
        
        //Current data
        PathfindingFrameData _frameGridData;
        
        //Various weightings etc
        private int heuristicCost            = 15;
        /// <summary>
        /// Costs are in integer units: a straight move of step 1 costs 10 and a diagonal one
        /// (int)(1.414 × 10) = 14 before penalties.
        /// </summary>
        private int standardMoveCost         = 10;
        private int extraReverseCost         = 8;
        private int changeIntoOrOutOfReverseCost = 40;
        private int tackCost                 = 30;
        /// <summary>
        /// Added once when HasDirChanged reports that a move leaves the current heading.
        /// </summary>
        private int changeInCourseCost       = 10;
        
        //Request data
        private PathfindingRequestPool<TerrainPathfindRequest> RequestPool = new PathfindingRequestPool<TerrainPathfindRequest>();
       
       
        //Mostly private
        private Status eStatus = Status.Idle;
        /// <summary>
        /// Released once per fixed update by the main thread; Update blocks on it, so the worker
        /// does at most one step per release.
        /// </summary>
        private AutoResetEvent _throttleWaitHandle = new AutoResetEvent(false);
        
        /// <summary>
        /// This hash set is just a handy temporary suitcase for SetNavSolutionBetweenTwoPoints.. to avoid re-allocing it in memory all the time - since during path-finding we can do this quite a bit.
        /// </summary>
        private HashSet<int> _hashingSet = new HashSet<int>();
        
        
        
        /// <summary>
        /// Private, reached only through Instance.
        /// </summary>
        private TerrainPathfinding() : base("Terrain pathfind")
        {
            GameEvents.SceneChange.RegWithEvent(OnSceneChanged);
            GameEvents.PrePreFixedUpdateEvent.RegWithEvent(MainThreadFixedUpdate);
        }
        
        protected override void TearDown()
        {
            base.TearDown();
            _instance = null;

            GameEvents.SceneChange.UnregWithEvent(OnSceneChanged);
            GameEvents.PrePreFixedUpdateEvent.UnregWithEvent(MainThreadFixedUpdate);
        }

        /// <summary>
        /// Try and fool locks on main thread by releasing wait handle until done
        /// </summary>
        public bool Testing_ReleaseWaitHandleUntilDone()
        {
            // Releases one worker step; the caller keeps calling until it returns true, meaning
            // nothing is queued or running.
            _throttleWaitHandle.Set();
            return RequestPool.QueueCountIncCurrent == 0;
        }

        private void MainThreadFixedUpdate(ITimeStep dt)
        {
            // With RunOnMainThread set the worker stays blocked on the throttle and the main
            // thread does the work instead.
            if (!RunOnMainThread)
            {
                _throttleWaitHandle.Set();
            }
            else
            {
                UpdateMainThread();
            }
        }


        
        private void OnSceneChanged()
        {
            RequestPool.Clear();
            // Back to Idle so the next step selects a new request instead of continuing the
            // abandoned search.
            eStatus = Status.Idle; 
        }
        
        
        
        /// <summary>
        /// Incremented once per search and passed to every grid-node open and closed check,
        /// SetClosed and node Setup, so those marks are tied to the current search.
        /// </summary>
        private int Iteration { get; set; } = 0;

        void ITerrainPathfindUser.AddRequest(TerrainPathfindRequest newRequest)
        {
            RequestPool.Add(newRequest);
            // Wakes the worker if it is waiting because the queue was empty.
            WaitHandle.Set();
        }
        
        
        
        private void StartPathfinding()
        {
            // A request with no goals, a zero step size or no agent is finished at once without a
            // search; status stays Idle so the next step selects another request.
            if (RequestPool.CopyOfCurrent.Coords.BCount == 0 || RequestPool.CopyOfCurrent.StepSize == 0 || RequestPool.CopyOfCurrent.NavAgent == null)
            {
                RequestPool.Finished();
                return;
            }
            
            // Every GetNode call in this search reads from this frame's grid data.
            _frameGridData = PathfindingGridManager.Instance.GetData(RequestPool.CopyOfCurrent.Coords.OurFrame);
            _completion.Reset();
            _open.Reset();
            
            Iteration++;
            eStatus = Status.Running;

            // Resets the pool's acquired counter for this search; Run compares the same counter
            // against PoolSize.
            _nodePool.Acquired = 0;

            // StepsInChainToDistance follows the request's step size.
            _completion.StepsInChainToDistance = RequestPool.CopyOfCurrent.StepSize;
            
            PathfindingGridNode start = _frameGridData.GetNode(
                RequestPool.CopyOfCurrent.Coords.GridA.TotalGridX, RequestPool.CopyOfCurrent.Coords.GridA.TotalGridY);
         

            // The start cell's terrain cost is ignored; only its disallowed flag is kept, so a
            // search starting on a disallowed cell may still expand through other disallowed
            // cells.
            HandleTerrain(start, out var disallowed);
            // Seeding only; expansion begins on the next step, when status is Running.
            AddOpen(RequestPool.CopyOfCurrent.Coords.GridA, CalcHeuristic(RequestPool.CopyOfCurrent.Coords.GridA, RequestPool.CopyOfCurrent.StartInReverse), disallowed);
        }

        
        
        
        
        
        
        
        
        
        /// <summary>
        /// Returns the smallest weighted Manhattan distance to any goal, using 15 per unit, or 23
        /// in reverse; e.g. goals at distance 4 and 6 with weighting 1 give 60 and 90, so 60 is
        /// returned.
        /// </summary>
        private int CalcHeuristic(PathfindingGridNode node, bool reverse)
        {
            float heur = float.PositiveInfinity;
            float cur = 0;
            for (int i = 0; i < RequestPool.CopyOfCurrent.Coords.BCount; ++i)
            {
                cur = RequestPool.CopyOfCurrent.Coords.GridBs[i].ManhattonDistanceFrom(node) * (reverse ? (heuristicCost + extraReverseCost) : heuristicCost) * RequestPool.CopyOfCurrent.Coords.BWeightings[i];
                heur = Math.Min(heur, cur);
            }
            return (int) heur;
        }

        
        
        /// <summary>
        /// One worker step: continues a running search or starts the next request, and if the queue
        /// is empty waits until AddRequest signals.
        /// </summary>
        protected override void Update()
        {
            _throttleWaitHandle.WaitOne();
            
            if (eStatus == Status.Running)
            {
                Run();
            }
            else
            {
                bool gotSomething = RequestPool.SelectNew();

                if (gotSomething)
                {
                    StartPathfinding();
                }
                else
                {
                    WaitHandle.WaitOne();
                }
            }
        }
        
        
        /// <summary>
        /// Same step as Update without any waiting, so the main thread never blocks here.
        /// </summary>
        public void UpdateMainThread()
        {
            if (eStatus == Status.Running)
            {
                Run();
            }
            else
            {
                bool gotSomething = RequestPool.SelectNew();

                if (gotSomething)
                {
                    StartPathfinding();
                }
            }
        }
        

        /// <summary>
        /// Advances the search until the completion tracker says this frame has done enough, the
        /// search ends, or progress stalls, and only calls End in the last two cases.
        /// </summary>
        private void Run()
        {
            if (P.Active) AbstractModule<TerrainPathfindingProfile>.Instance.Iteration.Start();

            // Closest distance at the start of this call, used to detect a frame that made no
            // progress.
            float before = _completion.ClosestNodeDistance();
            
            while (_completion.Iterate())
            {
                if (_completion.EnoughForOneFrame())
                {
                    if (P.Active) AbstractModule<TerrainPathfindingProfile>.Instance.Iteration.Finish();

                    //Wait a frame
                    if ( _completion.ClosestNodeDistance() >= before)
                    {
                        AdvLogger.LogInfo("Terrain pathfinding is breaking off as distance is increasing", LogOptions.Current);
                        break;
                    }
                    
                    return;
                }

                Iterate();
                // Any status other than Continue, such as goal reached or no solution, ends the
                // loop.
                if (_completion.GetStatus() != PathfindCompletionStatus.Continue)
                {
                    if (P.Active) AbstractModule<TerrainPathfindingProfile>.Instance.Iteration.Finish();
                    break;
                }

                if (_nodePool.Acquired > PoolSize)
                {
                    // Only prints a message; the search carries on.
                    Console.WriteLine("Why so many acquired?");
                }
            }

            // The goal node if one was reached, otherwise the node the completion tracker picked
            // as closest.
            TerrainNode nodeToUse = _completion.NodeToUse();


            // True for every other ending, including the stalled-distance break.
            bool didntReachGoal = !(_completion.GetStatus() == PathfindCompletionStatus.AchievedGoal);
            End(nodeToUse, didntReachGoal);
        }

        private float DistanceInSteps(int x, int y)
        {
            // Euclidean length of the offset, e.g. (2, 2) gives 2.83.
            return UnityEngine.Mathf.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// If the direction is off we return true - this means that expansion can't go in one step forward/back/left/right
        /// </summary>
        public static int HasDirChanged(int x1, int y1, int x2, int y2)
        {
            // Test angles are equal: sin(a) = sin(b) && cos(a) = sin(b)
            int a = x1 * y2;
            int b = x2 * y1;

            // Returns 1 unless both vectors point the same way: (1,0) and (2,0) give 0; (1,0) and
            // (1,1) give 1 since 1 ≠ 0; (1,0) and (-1,0) give 1 because the signs of x differ.
            if (a != b || Math.Sign(y1) != Math.Sign(y2) || Math.Sign(x1) != Math.Sign(x2))
            {
                // Possibly 45-degree proceed (when steps to differ)
                return 1;
            }

            return 0;
        }

        private void Iterate()
        {
            // If nothing can be popped, no neighbours are tried and the empty-list check below
            // ends the search.
            if (_open.PopBest(out TerrainNode current))
            {
                //Check neighbours
                int x = current.GridNode.TotalGridX;
                int y = current.GridNode.TotalGridY;
                int stepSize = RequestPool.CopyOfCurrent.StepSize;
                bool allowUpwind = RequestPool.CopyOfCurrent.AllowUpwind;

                int dirChange;
                
                Vector2i dir = current.DirectionTravelledToThisNode;
                // Limits offsets to within one of the travel direction on each axis and inside
                // -2..2; e.g. direction (1,0) gives i in 0..2 and j in -1..1.
                int minX = Math.Max(-2, dir.x - 1);
                int maxX = Math.Min(2, dir.x + 1);
                int minY = Math.Max(-2, dir.y - 1);
                int maxY = Math.Min(2, dir.y + 1);
                for (int i = minX; i <= maxX; ++i)
                {
                    for (int j = minY; j <= maxY; ++j)
                    {
                        int nX = x + i * stepSize;
                        int nY = y + j * stepSize;
                        if (i == 0 && j == 0)
                        {
                            //Occurs when the reverse is set.
                            continue;
                        }
                        // Without upwind, straight moves toward negative y, (0,-1) and (0,-2), are
                        // skipped.
                        if (!allowUpwind && i == 0 && j <= 0)
                        {
                            continue;
                        }
                        
                        // Keeps only offsets that share an axis component with the travel
                        // direction; for direction (1,0) the survivors are (1,-1), (1,0), (1,1)
                        // and (2,0).
                        if (dir.x == i || dir.y == j)
                        {
                            //Have to go in exact directions
                            float distance = DistanceInSteps(i * stepSize, j * stepSize);
                            // Truncated to an int, e.g. offset (1,1) with step 1 gives 14.
                            int movementCost = (int)(distance * standardMoveCost);
                            Vector2i localDir = new Vector2i(i, j);
                            
                            //Alter movement cost for direction
                            dirChange = HasDirChanged(dir.x, dir.y, i, j);
                            movementCost += dirChange * changeInCourseCost;
                            
                            // The distance argument is scaled by the grid sample size and kept
                            // apart from the cost; the move keeps the current reverse flag.
                            Position(current, (int)(distance * PathfindingFrameData.GridSampleSize), nX, nY, movementCost, localDir,
                                current.Reverse);
                        }
                    }
                }
                
                
                //Allow reverse. Note that we essentially attempt to path two distinct ways for this node, which doubles pathfinding cost
                if (RequestPool.CopyOfCurrent.AllowReverse)
                {
                    //Reverse is allowed.
                    int x2 = -dir.x;
                    int y2 = -dir.y;
                    // The reverse move is one step against the travel direction, clamped to unit
                    // size, e.g. direction (2,-1) gives (-1,1).
                    x2 = x2.Clamp(-1, 1);
                    y2 = y2.Clamp(-1, 1);

                    int x3 = x + x2 * stepSize;
                    int y3 = y + y2 * stepSize;

                    // Skipped when the move is zero, as with direction (0,0); without upwind a
                    // reverse move with no x component must head toward positive y.
                    if ((x3 != x || y3 != y) && (allowUpwind || x3 != x || y3 > y))
                    {
                        float distance = DistanceInSteps(x2 * stepSize, y2 * stepSize);
                        int movementCost = (int) (standardMoveCost * distance);
                        if (current.Reverse == false)
                        {
                            //Changing from reverse to and from normal direction cost a bit
                            movementCost += changeIntoOrOutOfReverseCost;
                        }
                        
                        Vector2i localDir = new Vector2i(x2, y2);
                        
                        // The new node takes the opposite reverse flag, so each reverse move
                        // toggles it.
                        Position(current, (int)(distance * PathfindingFrameData.GridSampleSize), x3, y3, movementCost, localDir, !current.Reverse);
                    }
                }
                
                //If a request doesn't allow upwind
                if (!allowUpwind)
                {
                    // Tacking: when heading toward negative y with a sideways component, also
                    // tries the move mirrored in x while keeping y at -1.
                    if (dir.y == -1 && dir.x != 0)
                    {
                        int x3 = x + -dir.x * stepSize;
                        int y3 = y + -1 * stepSize;
                        
                        float distance = DistanceInSteps((dir.x * stepSize), 1 * stepSize);
                        // E.g. direction (1,-1) with step 2 costs (int)(10 × 2.83) + 30 = 58 and
                        // moves to (x-2, y-2).
                        int movementCost = (int) (standardMoveCost * distance) + tackCost;
                        Vector2i localDir = new Vector2i(-dir.x, -1);
                        
                        Position(current, (int)(distance * PathfindingFrameData.GridSampleSize), x3, y3, movementCost, localDir,
                            current.Reverse);
                    }
                }

                
                // Closed only after all moves from this node were tried.
                current.GridNode.SetClosed(Iteration);
            }

            if (_open.Count == 0)
            {
                // An empty open list ends the search, whether or not a node was popped this time.
                _completion.NoSolutionFound();
            }
        }


        /// <summary>
        /// Scores a move from N to (x, y) and opens or improves that neighbour; closed neighbours
        /// are ignored.
        /// </summary>
        private void Position(TerrainNode N, int distance, int x, int y, int cost, Vector2i direction, bool inReverse)
        {
            if (inReverse)
            {
                //Going in revsere increase the moveCost
                cost += extraReverseCost * RequestPool.CopyOfCurrent.StepSize;
            }
            
            PathfindingGridNode neighbour = _frameGridData.GetNode(x, y);

            if (!neighbour.GetClosed(Iteration))
            {
                if (RequestPool.CopyOfCurrent.CollisionAvoidSettings != CollisionAvoidType.None)
                {
                    // Interference is looked up for the time this agent is expected at N, at its
                    // speed.
                    cost += _frameGridData.DetermineNavInterference(neighbour, N.ETA(RequestPool.CopyOfCurrent.Speed, out _), direction, RequestPool.CopyOfCurrent.StepSize, RequestPool.CopyOfCurrent.NavAgent.Identifier, RequestPool.CopyOfCurrent.CollisionAvoidSettings == CollisionAvoidType.Nice, RequestPool.CopyOfCurrent.NavAgent.TeamReturn.Team);
                } 
                
                cost += HandleTerrain(neighbour, out var disallowed);

                // A node that is itself allowed never opens a disallowed neighbour; only a chain
                // that is already disallowed may continue through disallowed cells.
                if (disallowed && !N.Disallowed)
                {
                    return;
                }
                
                if (neighbour.GetOpen(Iteration))
                {
                    //The node is already in the open list
                    TerrainNode OpenedNode = neighbour.TerrainNode;
                    // Only a strictly cheaper route replaces the open node, and it is replaced by
                    // a new pooled node rather than updated in place.
                    if (OpenedNode.TotalCostSoFar > N.TotalCostSoFar + cost)
                    {  
                        //Closer path to our node -> update parent and costs
                        _open.RemoveNode(OpenedNode);
                        AddOpen(neighbour, distance, cost, CalcHeuristic(neighbour, inReverse), N, direction, inReverse, disallowed);
                    }
                }
                else
                {
                    //New node -> add to open list
                    AddOpen(neighbour, distance, cost, CalcHeuristic(neighbour, inReverse), N, direction, inReverse, disallowed);
                }
            }
        }

        /// <summary>
        /// Adds the relevant penalties.
        /// </summary>
        private int HandleTerrain(PathfindingGridNode GN, out bool disallowed)
        {
            // Terrain only counts when terrain height is enabled; -10000 marks a limit as unset.
            disallowed = false;
            if (HandyFlag.CareAboutTerrainHeight)
            {
                if (!(RequestPool.CopyOfCurrent.DepthRequired == -10000))
                {
                    float worst =  GN.GetWidthBerthTerrainAltitude(_frameGridData, PathfindingGridNode.TerrainAltitudeType.MaxForSeaTravel);
                    // When a water depth is set, the land checks below are skipped entirely.
                    return CostForWaterDepth(worst, RequestPool.CopyOfCurrent.DepthRequired, out disallowed);
                }

                if (!(RequestPool.CopyOfCurrent.LandRequired == -10000))
                {
                    float worst = GN.GetWidthBerthTerrainAltitude(_frameGridData, PathfindingGridNode.TerrainAltitudeType.MinForLandTravel);
                    int cost = CostForLandHeight(worst, RequestPool.CopyOfCurrent.LandRequired, out disallowed);

                    if (!(RequestPool.CopyOfCurrent.MaximumHeightToGoToOnLand == -10000))
                    {
                        float point = GN.TerrainAltitude;
                        // Passed by ref so this can only add a disallow, never clear one set by
                        // the land-height check.
                        cost += CostForMaxHeightOnLand(point, RequestPool.CopyOfCurrent.MaximumHeightToGoToOnLand, ref disallowed);
                    }

                    return cost;
                }
            }

            return 0;
        }


        private int CostForLandHeight(float altitudeOfLand, float landAltRequired, out bool disallowed)
        {
            // Land below the required altitude costs 500 and is disallowed.
            if (altitudeOfLand < landAltRequired)
            {
                disallowed = true;
                return 500;
            }

            disallowed = false;
            return 0;
        }



        private int CostForMaxHeightOnLand(float altitudeOfLand, float maxHeight, ref bool disallowed)
        {
            if (altitudeOfLand > maxHeight)
            {
                // E.g. maximum 10 and altitude 15 cost 300 + 5 × 10 = 350 and stay allowed;
                // altitude 25 exceeds twice the maximum and is also disallowed.
                int much = (int)(altitudeOfLand - maxHeight);

                //Occurs when we are completely out of bounds
                if (altitudeOfLand > maxHeight * 2)
                {
                    disallowed = true;
                }

                return 300 + (much * 10);
            }

            return 0;
        }


        private int CostForWaterDepth(float altitudeOfLand, float depthRequired, out bool disallowed)
        {

            // Disallowed when altitude plus required depth is above zero, e.g. altitude -1 and
            // depth 2 give 1, so the cost is 300 + 50 = 350; altitude -3 gives -1 and no cost.
            float cost = altitudeOfLand + depthRequired;

            if (cost > 0)
            {
                disallowed = true;
                return 300 + (int)(cost * 50);
            }

            disallowed = false;
            return 0;
        }

        /// <summary>
        /// Writes the result from the chosen end node back along its parents, then finishes the
        /// request and returns to Idle.
        /// </summary>
        private void End(TerrainNode nodeToStartOn, bool didntReachGoal)
        {
            if (P.Active) AbstractModule<TerrainPathfindingProfile>.Instance.End.Start();

            //And write the solution
            int width = RequestPool.CopyOfCurrent.NavSolutionPlacementWidth;

            // The agent's iteration is bumped before the new solution is built for it.
            RequestPool.CopyOfCurrent.NavAgent.IncreaseIteration();
            var navSolution = new NavSolution(RequestPool.CopyOfCurrent.NavAgent, width, width);
            
            
            //Preheat to get at least one solution, preheat to far distance
            _hashingSet.Clear();

            // A width-3 pass always runs so there is some solution; a wider pass follows only when
            // the request width exceeds 3.
            LayATrail(nodeToStartOn, navSolution, 3);
            if (width > 3)
            {
                LayATrail(nodeToStartOn, navSolution, width);
            }


            if (P.Active) AbstractModule<TerrainPathfindingProfile>.Instance.EndLock.Start();
            // Lock on the node manager so the node list is never seen half rebuilt.
            lock (RequestPool.CopyOfCurrent.NodeManager)
            {
                var frame = RequestPool.CopyOfCurrent.Coords.OurFrame;

                RequestPool.CopyOfCurrent.NodeManager.ClearNodes();
                bool first = true;
                for (TerrainNode node = nodeToStartOn; node != null; node = node.Parent)
                {
                    // Keeps the end node and every key node; the list is built from the end of the
                    // path back toward the start.
                    if (node.KeyNode || first)
                    {
                        first = false;
                        RequestPool.CopyOfCurrent.NodeManager.AddNode(node.ToExternal(frame));
                    }
                }

                RequestPool.CopyOfCurrent.NodeManager.ReverseAndFinalise(RequestPool.CopyOfCurrent, !didntReachGoal);
                if (RequestPool.CopyOfCurrent.NodeManager.NodeList.Count >= 2)
                {
                    // With two or more nodes, the first entry takes the reverse flag of the
                    // second.
                    RequestPool.CopyOfCurrent.NodeManager.NodeList[0].Reverse =
                        RequestPool.CopyOfCurrent.NodeManager.NodeList[1].Reverse;
                }
            }
            if (P.Active) AbstractModule<TerrainPathfindingProfile>.Instance.EndLock.Finish();

            // The request is finished only after its node manager has been written.
            RequestPool.Finished();
            eStatus = Status.Idle;

            if (P.Active) AbstractModule<TerrainPathfindingProfile>.Instance.End.Finish();
        }

        private void LayATrail(TerrainNode nodeToStartOn, NavSolution nS, int w)
        {
            //Go through each node in the chain
            TerrainNode node = nodeToStartOn;
            // Each node is joined to the node visited before it; the first node has nothing to
            // join, so hasPrevious skips it.
            int previousX = -1; int previousY = -1; float previousEta = -1;
            bool hasPrevious = false;
            while (node != null)
            {
                int destinationX = node.GridNode.TotalGridX;
                int destinationY = node.GridNode.TotalGridY;

                // futureTime is how far ahead this node's expected arrival lies; pairs at 90 or
                // more are not written.
                float eta = node.ETA(RequestPool.CopyOfCurrent.Speed, out var futureTime);

                if (hasPrevious)
                {
                    if (futureTime < 90) //This stops it from potentially crossing walls with diagonals.
                    {
                        _frameGridData.SetNavSolutionBetweenTwoPoints(_hashingSet, destinationX, destinationY, previousX, previousY, nS, w, w, eta, previousEta);
                    }
                }

                node = node.Parent; //Next in the chain

                hasPrevious = true;
                // The previous point moves on even when the pair was not written, so the next pair
                // starts from this node.
                previousX = destinationX; previousY = destinationY; previousEta = eta;
            }
        }

        private void AddOpen(PathfindingGridNode node, int distance, int cost, int H, TerrainNode parent, Vector2i pointingVector, bool inReverse, bool disallowed)
        {
            // Node comes from the pool, and the goal check runs when it is added rather than when
            // it is popped.
            TerrainNode n = _nodePool.Acquire();

            n.Setup(node, distance, cost, H, parent, pointingVector, Iteration);
            n.Reverse = inReverse;
            n.Disallowed = disallowed;
            _open.AddNewOpenNode(n);
            CheckDone(n);
        }


        private void CheckDone(TerrainNode m)
        {
            for (int i = 0; i < RequestPool.CopyOfCurrent.Coords.BCount; ++i)
            {
                PathfindingGridNode cur = RequestPool.CopyOfCurrent.Coords.GridBs[i];
                // Each goal reports this node's distance to the completion tracker, which keeps
                // the closest node.
                int distance = cur.ManhattonDistanceFrom(m.GridNode);
                
                _completion.RootOutBestNode(m, distance);
                
                // Within one step of any goal counts as reached, e.g. distance 2 with step 3;
                // remaining goals are not checked.
                if (distance < RequestPool.CopyOfCurrent.StepSize)
                {
                    _completion.GoalAchieved(m);
                    return;
                }
            }
        }

        private void AddOpen(PathfindingGridNode gridNode, int H, bool disallowed)
        {
            TerrainNode n = _nodePool.Acquire();

            // The start node's direction is the initial direction, negated when starting in
            // reverse.
            n.Setup(gridNode, H, ((RequestPool.CopyOfCurrent.StartInReverse) ? -1 : 1) * RequestPool.CopyOfCurrent.InitialDirection, Iteration);
            n.Reverse = RequestPool.CopyOfCurrent.StartInReverse;
            n.Disallowed = disallowed;
            // Begin places the start node in the open list for a new search.
            _open.Begin(n);
            CheckDone(n);
        }

        private enum Status
        {
            Idle,
            Running
        }

    }

    /// <summary>
    /// Defines five timing profiles under a "Terrain pathfind" grouping; Run and End start and
    /// finish Iteration, End and EndLock while P.Active is set.
    /// </summary>
    public class TerrainPathfindingProfile : AbstractModule<TerrainPathfindingProfile>
    {
        public IProfile Iteration { get; private set; }

        public IProfile End { get; private set; }

        public IProfile EndLock { get; private set; }

        public IProfile UseLock { get; private set; }

        public IProfile ViewLock { get; private set; }

        public override void OnAdd(IProfileCollection collection)
        {
            Grouping TerrainPf = new Grouping(collection, "Terrain pathfind");

            Iteration = new BasicProfileInDefault(collection, TerrainPf, "Iteration");

            End = new BasicProfileInDefault(collection, TerrainPf, "End");
            EndLock = new BasicProfileInDefault(collection, TerrainPf, "End (lock)");
            UseLock = new BasicProfileInDefault(collection, TerrainPf, "Use (lock)");
            ViewLock = new BasicProfileInDefault(collection, TerrainPf, "View (lock)");
        }
    }
}
