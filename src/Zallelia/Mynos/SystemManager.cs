/*
 * Holds at most one system per concrete runtime type, initialises each one with the shared game
 * when it is added, and updates all of them in turn with the same time step. Lookups go either by
 * exact type or by the first registered system assignable to a requested type. When Profiling is
 * on, each update is timed with one reused Stopwatch and added to a per-system running total and a
 * grand total, and neither total is reset here.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Zallelia.Mynos
{
    public class SystemManager
    {
        private IGame game;
        /// <summary>
        /// Keyed by GetType() of the instance, so two different subclasses of one base class are
        /// both accepted.
        /// </summary>
        private Dictionary<Type, ISystem> systems = new Dictionary<Type, ISystem>();
        private Stopwatch stopwatch = new Stopwatch();
        /// <summary>
        /// Values are milliseconds summed over all profiled frames, not just the last one; a system
        /// gets an entry only after its first profiled update.
        /// </summary>
        private Dictionary<object, double> systemUpdateTimes = new Dictionary<object, double>();

        public SystemManager(IGame game)
        {
            this.game = game;
        }

        public bool Profiling { get; set; }

        public Dictionary<object, double> SystemUpdateTimes
        {
            get { return systemUpdateTimes; }
        }

        public double TotalSystemUpdateTime { get; private set; }

        /// <summary>
        /// Throws ArgumentNullException for null and ArgumentException for a second system of the
        /// same runtime type; InitSystem runs only after the system is stored.
        /// </summary>
        public void AddSystem(ISystem system)
        {
            if (system != null)
            {
                if (!systems.ContainsKey(system.GetType()))
                {
                    systems.Add(system.GetType(), system);
                    system.InitSystem(game);
                }
                else
                {
                    throw new ArgumentException("Trying to add multiple Systems of same type: " + system.GetType());
                }
            }
            else
            {
                throw new ArgumentNullException("system", "The passed system must not be null!");
            }
        }

        public ISystem GetSystem(Type systemType)
        {
            ISystem o;
            if (systems.TryGetValue(systemType, out o))
            {
                return o;
            }
            throw new ArgumentException(string.Format("Coudln't find the system of type {0}.", systemType), "systemType");
        }

        public T GetSystem<T>()
        {
            // Matches the exact type only, so asking for a base or interface type throws even when
            // a derived system is registered; GetSystemDerivedFrom handles that case.
            return (T)(object)GetSystem(typeof(T));
        }

        /// <summary>
        /// Returns the first match in dictionary enumeration order, which is not a defined order
        /// when several systems match.
        /// </summary>
        public T GetSystemDerivedFrom<T>()
        {
            foreach (ISystem s in systems.Values)
            {
                if (s is T)
                {
                    return (T)(object)s;
                }
            }
            throw new ArgumentException(string.Format("Coudln't find the system of type {0}.", typeof(T)), "systemType");
        }

        /// <summary>
        /// Systems run in dictionary enumeration order. Example: two profiled frames of 1.5 ms and
        /// 2 ms for one system leave 3.5 ms in its entry and add 3.5 ms to TotalSystemUpdateTime.
        /// </summary>
        public void UpdateSystems(float dt)
        {
            foreach (ISystem system in systems.Values)
            {
                if (Profiling)
                {
                    // Reset comes before Start so each measurement covers only this one system's
                    // UpdateSystem call.
                    stopwatch.Reset();
                    stopwatch.Start();
                }

                system.UpdateSystem(dt);

                if (Profiling)
                {
                    stopwatch.Stop();
                    if (!systemUpdateTimes.ContainsKey(system))
                    {
                        systemUpdateTimes.Add(system, stopwatch.Elapsed.TotalMilliseconds);
                    }
                    else
                    {
                        systemUpdateTimes[system] += stopwatch.Elapsed.TotalMilliseconds;
                    }
                    TotalSystemUpdateTime += stopwatch.Elapsed.TotalMilliseconds;
                }
            }
        }
    }
}
