// Replacement for the maker's SeltaVel.Profiling: named timers kept in a collection, written from their callers.
using System.Collections.Generic;
using System.Diagnostics;
using SeltaVel.Profiling.ProfileTypes;

namespace SeltaVel.Profiling
{
    public static class P
    {
        public static bool Active = false;
    }

    public interface IProfile
    {
        void Start();

        void Finish();
    }

    public interface IProfileCollection
    {
        void Add(BasicProfileInDefault profile);
    }

    public class ProfileCollection : IProfileCollection
    {
        public List<BasicProfileInDefault> Profiles { get; } = new List<BasicProfileInDefault>();

        public void Add(BasicProfileInDefault profile) => Profiles.Add(profile);

        /// <summary>
        /// Makes the module the one its Instance gives, and lets it add its profiles here.
        /// </summary>
        public void AddModule<T>(T module) where T : AbstractModule<T>
        {
            AbstractModule<T>.Instance = module;
            module.OnAdd(this);
        }
    }

    public abstract class AbstractModule<T> where T : AbstractModule<T>
    {
        public static T Instance { get; internal set; }

        public abstract void OnAdd(IProfileCollection collection);
    }
}

namespace SeltaVel.Profiling.ProfileTypes
{
    public class Grouping
    {
        public Grouping(IProfileCollection collection, string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Times each Start to Finish, keeping how many there were and their total.
    /// </summary>
    public class BasicProfileInDefault : IProfile
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();

        public BasicProfileInDefault(IProfileCollection collection, Grouping grouping, string name)
        {
            Grouping = grouping;
            Name = name;
            collection.Add(this);
        }

        public Grouping Grouping { get; }

        public string Name { get; }

        public int Count { get; private set; }

        public double TotalMilliseconds => _stopwatch.Elapsed.TotalMilliseconds;

        public void Start() => _stopwatch.Start();

        public void Finish()
        {
            _stopwatch.Stop();
            Count++;
        }
    }
}
