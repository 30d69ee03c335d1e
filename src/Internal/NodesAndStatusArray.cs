/*
 * Tracks, per grid cell, whether a search node is open, closed or unchecked, alongside the node
 * stored for that cell, without clearing storage between searches. Each search is one iteration.
 * SetOpen writes 2*iteration-1, SetClosed writes 2*iteration, and GetStatus compares the stored
 * value with those two, so a call to Next() makes every earlier mark read as Unchecked at once.
 * The 2D class keeps fixed arrays and clamps coordinates. The 3D class reads and writes through
 * IStorage backed by ThreeDDictionary, with no clamping.
 */
using SeltaVel.Core.Collections.Arrays;

namespace SeltaVel.Pathfinding.Internal
{
    public class NodesAndStatusArray<T>
    {
        private int _sizeX;
        private int _sizeY;

        private int[,] _statusArray;

        private T[,] _nodeArray;

        /// <summary>
        /// Starts at 1, so the zero a fresh 2D array holds matches neither 1 (open) nor 2 (closed)
        /// and reads as Unchecked.
        /// </summary>
        private int _iteration = 1;
        
        public NodesAndStatusArray(int resolutionX, int resolutionY)
        {
            _statusArray = new int[resolutionX, resolutionY];
            _nodeArray = new T[resolutionX, resolutionY];

            _sizeX = resolutionX;
            _sizeY = resolutionY;
        }

        /// <summary>
        /// For example, going from iteration 3 to 4: cells marked 5 or 6 in the last run no longer
        /// equal 7 or 8, so they read as Unchecked. Stored nodes stay in place until SetOpen
        /// overwrites them.
        /// </summary>
        public void Next()
        {
            _iteration++;
        }

        /// <summary>
        /// Out-of-range indices are moved onto the nearest edge instead of throwing. With _sizeX
        /// 10, -4 becomes 0 and 12 becomes 9, so such calls read or write the border cell.
        /// </summary>
        private void ClampX(ref int x)
        {
            x = System.Math.Min(System.Math.Max(0, x), _sizeX - 1);
        }
        
        private void ClampY(ref int y)
        {
            y = System.Math.Min(System.Math.Max(0, y), _sizeY - 1);
        }


        public NodeStatus GetStatus(int x, int y)
        {
            ClampX(ref x);
            ClampY(ref y);
            
            var status = _statusArray[x, y];

            if (status == _iteration * 2 - 1)
            {
                return NodeStatus.Open;
            }

            if (status == _iteration * 2)
            {
                return NodeStatus.Closed;
            }

            return NodeStatus.Unchecked;
        }

        public T GetNode(int x, int y)
        {
            ClampX(ref x);
            ClampY(ref y);
            
            return _nodeArray[x, y];
        }

        public void SetOpen(int x, int y, T newNode)
        {
            ClampX(ref x);
            ClampY(ref y);
               
            _nodeArray[x, y] = newNode;
            _statusArray[x, y] = _iteration * 2 - 1;
        }

        public void SetClosed(int x, int y)
        { 
            ClampX(ref x);
            ClampY(ref y);
            
            _statusArray[x, y] = _iteration * 2;
        }
    }
    
    
    public class NodesAndStatusArray3d<T>
    {
        public IStorage<int> _statusArray;

        public IStorage<T> _nodeArray;

        private int _iteration = 1;

        
        public NodesAndStatusArray3d()
        {
            _statusArray = new ThreeDDictionary<int>(32);
            _nodeArray = new ThreeDDictionary<T>(32);
        }

        public void Next()
        {
            _iteration++;
        }


        public NodeStatus GetStatus(int x, int y, int z)
        {
            var status = _statusArray.Read(x, y, z);

            if (status == _iteration * 2 - 1)
            {
                return NodeStatus.Open;
            }

            if (status == _iteration * 2)
            {
                return NodeStatus.Closed;
            }

            return NodeStatus.Unchecked;
        }

        public T GetNode(int x, int y, int z)
        {
            return _nodeArray.Read(x,y,z);
        }

        public void SetOpen(int x, int y, int z, T newNode)
        {
            _nodeArray.Write(x,y,z, newNode);
            _statusArray.Write(x,y,z, _iteration * 2 - 1);
        }

        public void SetClosed(int x, int y, int z)
        {
            _statusArray.Write(x,y,z, _iteration * 2);
        }
    }
}
