using System;

namespace Quarovan.Standard.EventPublisher
{
    /// <summary>
    /// Publishes data change events. This library raises none, so running an action without
    /// publishing events is running it.
    /// </summary>
    public static class DataEventPublisher
    {
        public static void InvokeWithoutPublishingEvents(Action action)
        {
            action();
        }
    }
}
