/*
 * Callback signature for a block click, receiving one parameter object.
 */
namespace WELVINIA.Controls.ZendeBex
{
    public delegate void TimelineBlockClickedHandler(TimelineBlockClickedParameter timelineBlock);
}
