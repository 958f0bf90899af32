/*
 * Runs update checks for a set of registered sources on a background thread and re-raises each
 * source's Update event as this listener's own Update event. Attach subscribes to a source's event
 * and then adds the source to a shared list, which is guarded by a lock on the list itself.
 * UpdateCheck starts one worker thread at a time. The worker copies the list, calls CheckForUpdate
 * on each enabled source in order, and clears the checking flag when it finishes. Dispose aborts
 * the worker thread and then empties the list.
 */
namespace Intel.SELRITIA.Updates
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Intel.SELRITIA.Logging;

    public class UpdateListener : IDisposable
    {
        /// <summary>
        /// Set by UpdateCheck and cleared only in DoWork's finally block; while it is true, further
        /// UpdateCheck calls do nothing.
        /// </summary>
        private bool m_IsChecking;
        private List<IUpdate> m_Items;

        public event UpdateDelgate Update;

        private Thread m_ListenerThread;

        public UpdateListener()
        {
            this.m_Items = new List<IUpdate>();
        }

        public void UpdateCheck()
        {
            // A call made while a check is running is ignored, not queued.
            if (!this.m_IsChecking)
            {
                this.m_IsChecking = true;
                this.m_ListenerThread = new Thread(DoWork);
                this.m_ListenerThread.SetApartmentState(ApartmentState.STA);
                // As a background thread, the worker does not keep the process alive at exit.
                this.m_ListenerThread.IsBackground = true;
                this.m_ListenerThread.Name = "Update Listener";
                this.m_ListenerThread.Start();
            }
        }

        public void Attach(IUpdate notifier)
        {
            // If the same notifier is attached twice, it is added twice and its events are
            // forwarded twice.
            notifier.Update += OnUpdate;
            lock (this.m_Items)
            {
                this.m_Items.Add(notifier);
            }
        }

        public void DetachAll()
        {
            if (this.m_Items != null)
            {
                lock (this.m_Items)
                {
                    this.m_Items.Clear();
                }
            }
        }

        public void Dispose()
        {
            // Null until the first UpdateCheck; after that it refers to the most recently started
            // worker, whether or not it is still running.
            if (this.m_ListenerThread != null)
            {
                Intel.SELRITIA.Logging.LoggingManager.Post(AlertType.Information, "Update Listener", string.Format("Aborting thread: {0}", this.m_ListenerThread.Name));

                try
                {
                    // Any exception from Abort is logged as a warning, so DetachAll still runs.
                    this.m_ListenerThread.Abort();
                }
                catch (Exception ex)
                {
                    Intel.SELRITIA.Logging.LoggingManager.Post(AlertType.Warning, "Update Listener", ex);
                }
            }

            DetachAll();
        }

        #region Worker Thread

        /// <summary>
        /// Walks a copy of the list of sources, taken under the list's lock, so Attach or
        /// DetachAll during a check does not change the collection being enumerated.
        /// </summary>
        private void DoWork()
        {
            Intel.SELRITIA.Logging.LoggingManager.Post(AlertType.Information, "Update Listener", "Starting update check");

            List<IUpdate> items;
            lock (this.m_Items)
            {
                items = new List<IUpdate>(this.m_Items);
            }

            try
            {
                foreach (IUpdate notifier in items)
                {
                    Intel.SELRITIA.Logging.LoggingManager.Post(AlertType.Information, "Update Listener", string.Format("Starting update check for {0}", notifier.GetType().Name));
                    if (notifier.UpdateEnabled)
                    {
                        notifier.CheckForUpdate();
                    }
                    else
                    {
                        Intel.SELRITIA.Logging.LoggingManager.Post(AlertType.Information, "Update Listener", string.Format("Cancelling update check for {0}, because notification is disabled", notifier.GetType().Name));
                    }
                }
            }
            catch (Exception ex)
            {
                // A source that throws ends this check; the error is logged, not left to end the
                // process.
                Intel.SELRITIA.Logging.LoggingManager.Post(AlertType.Warning, "Update Listener", ex);
            }
            finally
            {
                // Reset however the check ended, so a later UpdateCheck starts a new one.
                this.m_IsChecking = false;
            }
        }

        private void OnUpdate(IUpdate sender)
        {
            // With no subscribers, a source's notification is dropped.
            if (Update != null)
            {
                Update(sender);
            }
        }
        #endregion
    }
}
