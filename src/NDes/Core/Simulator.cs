/*
 * Runs a discrete-event simulation: states and event types are declared by name, facilities are
 * registered with a declared state and a value, and events are queued with a delay from the
 * current clock. Run takes events in time order and raises EventOcurred for each, and handlers may
 * call Schedule or ChangeState while it loops. Every name passed in is checked against its
 * declared set or the facility table, and unknown names throw an ArgumentException.
 */
using System;
using System.Collections.Generic;

namespace NDes.Core
{
    public delegate void StateChangedEventHandler<T>(object sender, StateChangedEventArgs<T> e);

    public class Facility<T>
    {
        public string Name, State;
        public T Value;
    }

    public class Event<T>
    {
        public string EventType;
        public int Time;
        public Facility<T> Token;
    }

    public class EventOcurredEventArgs<T> : EventArgs
    {
        public Event<T> Event;
    }

    public class StateChangedEventArgs<T> : EventArgs
    {
        public Facility<T> Facility;
        public string OldState, NewState;
        public int Time;
    }

    public class Simulator<T>
    {
        HashSet<string> states = new(), eventTypes = new();
        Dictionary<string, Facility<T>> facilities = new();
        /// <summary>
        /// The priority is (event time, scheduling sequence), so two events both due at 50 come out
        /// in the order Schedule was called.
        /// </summary>
        PriorityQueue<Event<T>, (int, int)> queue = new();
        /// <summary>
        /// scheduled only grows and gives each queued event its tie-break number.
        /// </summary>
        int endTime, time, scheduled;

        public readonly string Name;

        public event EventHandler<EventOcurredEventArgs<T>> EventOcurred;
        public event StateChangedEventHandler<T> StateChanged;

        public Simulator(string name, int endTime)
        {
            Name = name;
            this.endTime = endTime;
        }

        public void AddState(params string[] names)
        {
            states.UnionWith(names);
        }

        public void AddEventType(params string[] names)
        {
            eventTypes.UnionWith(names);
        }

        public Facility<T> AddFacility(string name, string state, T value)
        {
            // The state is checked before the facility is added, so an undeclared state leaves the
            // table unchanged; Dictionary.Add throws on a name already registered.
            var facility = new Facility<T> { Name = name, State = Check(states, "state", state), Value = value };
            facilities.Add(name, facility);
            return facility;
        }

        public void Schedule(string facility, string eventType, int delay)
        {
            // The delay counts from the current clock: at clock 40, a delay of 50 gives a due time
            // of 90.
            var e = new Event<T> { EventType = Check(eventTypes, "event type", eventType), Time = time + delay, Token = Find(facility) };
            queue.Enqueue(e, (e.Time, scheduled++));
        }

        public void ChangeState(string facility, string state)
        {
            var f = Find(facility);
            // The new state is checked before the assignment, so an undeclared state throws with
            // the facility unchanged.
            var e = new StateChangedEventArgs<T> { Facility = f, OldState = f.State, NewState = Check(states, "state", state), Time = time };
            f.State = state;
            StateChanged?.Invoke(this, e);
        }

        public void Run()
        {
            // The loop stops when the queue is empty or the earliest event is later than endTime;
            // an event due exactly at endTime still runs.
            while (queue.TryPeek(out var e, out _) && e.Time <= endTime)
            {
                queue.Dequeue();
                // The clock advances before the handlers run, so their calls use this event's
                // time.
                time = e.Time;
                EventOcurred?.Invoke(this, new EventOcurredEventArgs<T> { Event = e });
            }
        }

        static string Check(HashSet<string> declared, string kind, string name)
        {
            if (!declared.Contains(name))
                throw new ArgumentException("Undeclared " + kind + " '" + name + "'");
            return name;
        }

        Facility<T> Find(string name)
        {
            if (!facilities.TryGetValue(name, out var f))
                throw new ArgumentException("Unknown facility '" + name + "'");
            return f;
        }
    }
}
