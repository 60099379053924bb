/*
 * Creates a new TimelineService on every call; the static caches stay shared between instances.
 */
using System.ComponentModel.Composition.Hosting;
using WELVINIA.App.Utilities;

namespace WELVINIA.App.Services
{
    class TimelineServiceFactory
    {
        public static ITimelineService DefaultTimelineService()
        {
            return new TimelineService();
        }
    }
}
