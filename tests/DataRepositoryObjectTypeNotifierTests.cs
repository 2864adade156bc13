/*
 * A DataRepositoryObjectTypeNotifier built with one event-kind constant and a handler passes only
 * events of that kind to the handler, with the object type and the repository ids. SetEventHandler
 * installs a handler for another kind afterwards, and later events of that kind then reach it.
 */
using System.Collections.Generic;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DataRepositoryObjectTypeNotifierTests
    {
        [Fact]
        public void Notifier_ForwardsOnlyTheEventKindItWasGivenAHandlerFor()
        {
            var seen = new List<string>();
            var notify = new DataRepositoryObjectTypeNotifier(DataRepositoryObjectTypeNotifier.DataUpdated,
                (type, roids) => seen.Add(type + ":" + string.Join(",", roids)));

            // No handler exists yet for created and deleted events, so these two calls add nothing
            // to seen.
            notify.DataCreatedOfObjectTypeEvent("Study", new[] { "r1" });
            notify.DataUpdatedOfObjectTypeEvent("Series", new[] { "r2", "r3" });
            notify.DataDeletedOfObjectTypeEvent("Image", new[] { "r4" });
            notify.SetEventHandler(DataRepositoryObjectTypeNotifier.DataDeleted, (type, roids) => seen.Add("deleted " + type));
            notify.DataDeletedOfObjectTypeEvent("Image", new[] { "r4" });

            // One line comes from the update handler and one from the deleted handler set
            // afterwards. The earlier deleted event was not replayed.
            Assert.Equal(new[] { "Series:r2,r3", "deleted Image" }, seen);
        }
    }
}
