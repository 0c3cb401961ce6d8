/*
 * Adapts LoopWrapper.TrackingEvent onto a Glot Event. Each AddParameter overload wraps its value
 * in an EventValue built from the same C# type and adds it under the given name to the wrapped
 * trackingEvent. Send then passes that same Event object to GlotManager.AddTrackingEvent. Callers
 * therefore set trackingEvent, add parameters, and finally call Send.
 */
using LoopFramework;
using OnlineLibs.Glot;

namespace LoopFramework
{
    internal class GLTrackingEvent : LoopWrapper.TrackingEvent
    {
        /// <summary>
        /// This is the Glot event that every overload writes into and that Send submits. Nothing in
        /// this class assigns it, so the creator must set it before any call, or the first call
        /// throws a NullReferenceException.
        /// </summary>
        internal Event trackingEvent;

        /// <summary>
        /// The argument's static type picks both the overload and the EventValue constructor:
        /// passing 5 takes this int path, while 5L takes the long one.
        /// </summary>
        internal override void AddParameter(string parameterName, int value)
        {
            EventValue parameterValue = new EventValue(value);
            trackingEvent.AddParameter(parameterName, parameterValue);
        }

        internal override void AddParameter(string parameterName, uint value)
        {
            EventValue parameterValue = new EventValue(value);
            trackingEvent.AddParameter(parameterName, parameterValue);
        }

        internal override void AddParameter(string parameterName, string value)
        {
            EventValue parameterValue = new EventValue(value);
            trackingEvent.AddParameter(parameterName, parameterValue);
        }

        internal override void AddParameter(string parameterName, long value)
        {
            EventValue parameterValue = new EventValue(value);
            trackingEvent.AddParameter(parameterName, parameterValue);
        }

        internal override void AddParameter(string parameterName, ulong value)
        {
            EventValue parameterValue = new EventValue(value);
            trackingEvent.AddParameter(parameterName, parameterValue);
        }

        internal override void AddParameter(string parameterName, float value)
        {
            EventValue parameterValue = new EventValue(value);
            trackingEvent.AddParameter(parameterName, parameterValue);
        }

        internal override void AddParameter(string parameterName, double value)
        {
            EventValue parameterValue = new EventValue(value);
            trackingEvent.AddParameter(parameterName, parameterValue);
        }

        internal override void AddParameter(string parameterName, bool value)
        {
            EventValue parameterValue = new EventValue(value);
            trackingEvent.AddParameter(parameterName, parameterValue);
        }

        /// <summary>
        /// Hands off the event object itself rather than a snapshot built here.
        /// </summary>
        internal override void Send()
        {
            GlotManager.AddTrackingEvent(trackingEvent);
        }
    }
}
