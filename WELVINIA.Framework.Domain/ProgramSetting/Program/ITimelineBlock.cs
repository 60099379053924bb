/*
 * Two contracts for timeline blocks: one exposes a single TimeBlockModel, the other an observable
 * collection of them.
 */
using System.Collections.ObjectModel;

namespace WELVINIA.Framework.Domain.ProgramSetting.Program
{
    public interface ITimelineBlock
    {
        TimeBlockModel Info { get; set; }
    }
    
    public interface IObservableTimelineBlock
    {
        ObservableCollection<TimeBlockModel> Items { get; set; }
    }
}
