// Replacement for the maker's SeltaVel.Core.Timing and SeltaVel.Core.Widgets: game time and game events, written from their callers.
using System;
using SeltaVel.Core.Timing;

namespace SeltaVel.Core.Timing
{
    /// <summary>
    /// The step handed to fixed-update listeners.
    /// </summary>
    public interface ITimeStep
    {
    }

    public class GameTimer
    {
        public static GameTimer Instance { get; } = new GameTimer();

        /// <summary>
        /// Game time in seconds, advanced by the game.
        /// </summary>
        public float TimeCache { get; set; }
    }

    public class GameEvent
    {
        private Action _listeners;

        public void RegWithEvent(Action listener) => _listeners += listener;

        public void UnregWithEvent(Action listener) => _listeners -= listener;

        public void Raise() => _listeners?.Invoke();
    }

    public class GameEvent<T>
    {
        private Action<T> _listeners;

        public void RegWithEvent(Action<T> listener) => _listeners += listener;

        public void UnregWithEvent(Action<T> listener) => _listeners -= listener;

        public void Raise(T argument) => _listeners?.Invoke(argument);
    }

    public static class GameEvents
    {
        public static readonly GameEvent SceneChange = new GameEvent();

        public static readonly GameEvent<ITimeStep> PrePreFixedUpdateEvent = new GameEvent<ITimeStep>();
    }
}

namespace SeltaVel.Core.Widgets
{
    public class GameTime
    {
        public float Time { get; private set; }

        public void Now() => Time = GameTimer.Instance.TimeCache;
    }
}
