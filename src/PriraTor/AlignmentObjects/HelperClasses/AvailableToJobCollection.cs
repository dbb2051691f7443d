/*
 * Keeps one concurrent map of components per job Guid, with each component keyed by its own Guid.
 * The first add for a job creates that job's map. A remove never deletes a job's map, even when
 * the map becomes empty.
 */
using System;
using System.Collections.Concurrent;
using PriraTor.AlignmentObjects.Components;

namespace PriraTor.AlignmentObjects.HelperClasses
{
    /// <summary>
    /// The components that each job may use (those marked AvailableInJob), by the job's Guid.
    /// </summary>
    public static class AvailableToJobCollection
    {
        private static readonly ConcurrentDictionary<Guid, ConcurrentDictionary<Guid, AlignmentComponent>> jobs =
            new ConcurrentDictionary<Guid, ConcurrentDictionary<Guid, AlignmentComponent>>();

        /// <summary>
        /// Indexer assignment: adding a component whose Guid is already present replaces the
        /// earlier entry without error.
        /// </summary>
        public static void AddComponent(Guid jobGuid, AlignmentComponent component) =>
            jobs.GetOrAdd(jobGuid, _ => new ConcurrentDictionary<Guid, AlignmentComponent>())[component.Guid] = component;

        public static void RemoveComponent(Guid jobGuid, AlignmentComponent component)
        {
            if (jobs.TryGetValue(jobGuid, out var components))
            {
                // An unknown job or component is ignored.
                components.TryRemove(component.Guid, out _);
            }
        }
    }
}
