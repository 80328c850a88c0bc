/*
 * Base for wrappers. Each instance gets a new Guid at construction, and that Guid is passed to
 * Closed subscribers when a subclass calls OnClosed.
 */
using log4net;
using System;

namespace GalbeNex.Wrappers
{
    abstract class WrapperClass
    {
        public event WrapperClosedDelegate Closed;

        public Guid Id
        {
            get;
            private set;
        }

        protected void OnClosed()
        {
            // Skips raising the event when no handler is subscribed.
            if (Closed != null)
            {
                Closed(Id);
            }
        }

        public WrapperClass()
        {
            Id = Guid.NewGuid();
        }
    }
}
