using System;
using System.Collections.Generic;
using PriraTor.AlignmentObjects.Components;

namespace PriraTor.AlignmentObjects
{
    /// <summary>
    /// The components whose results each job (by its Guid) may use.
    /// </summary>
    public static class AvailableToJobCollection
    {
        private static readonly Dictionary<Guid, List<AlignmentComponent>> components = new Dictionary<Guid, List<AlignmentComponent>>();

        public static void AddComponent(Guid jobGuid, AlignmentComponent component)
        {
            lock (components)
            {
                if (!components.TryGetValue(jobGuid, out var list))
                {
                    components[jobGuid] = list = new List<AlignmentComponent>();
                }
                if (!list.Contains(component)) list.Add(component);
            }
        }

        public static void RemoveComponent(Guid jobGuid, AlignmentComponent component)
        {
            lock (components)
            {
                if (components.TryGetValue(jobGuid, out var list)) list.Remove(component);
            }
        }
    }
}
