/*
 * Base type whose GetRelatedItems subclasses override; default does nothing.
 */
using iService.Connector.Model;

namespace iService.Models.LanneviaBusinessObjects.RelatedItems
{
    public abstract class RelatedItems
    {
        public virtual void GetRelatedItems(ReadResponse readResponse) { }
    }
}
