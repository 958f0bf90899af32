/*
 * Binds and unbinds an observer to a named value on an observable, logging any exception and
 * returning a bool rather than throwing. TrySubscribe pushes the current value to the observer
 * before registering it, so a control shows data before the first change arrives; TryUnsubscribe
 * removes that registration.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Intel.SELRITIA.UI.Controls
{
    internal static class ControlHelper
    {
        /// <summary>
        /// Only the first comma-separated name is used, because the loop breaks after one pass:
        /// "A,B" binds A alone. The result is true only when the observable reports having that
        /// name, but the initial push and the subscription still run when it does not. A null name
        /// throws inside the try and yields false.
        /// </summary>
        public static bool TrySubscribe(IObservable observable, IObserver observer, string name)
        {
            var subscribed = false;

            try
            {
                foreach (var monitorName in name.Split(new char[]{',' }))
                {
                    subscribed |= observable.HasValue(monitorName);

                    var valueList = new List<IValue>();
                    valueList.Add(observable.GetValue(monitorName));
                    observer.Notify(observable, valueList);

                    observable.Subscribe(monitorName, observer);

                    break;
                }
            }
            catch (Exception exception)
            {
                Logging.LoggingManager.Post(Logging.AlertType.Error, "ControlHelper::TrySubscribe", $"Error binding '{name}' to a control.");
                Logging.LoggingManager.Post(Logging.AlertType.Error, "ControlHelper::TrySubscribe", exception);
                subscribed = false;
            }

            return subscribed;
        }

        public static bool TryUnsubscribe(IObservable observable, IObserver observer, string name)
        {
            var succeeded = false;

            try
            {
                foreach (var monitorName in name.Split(new char[] { ',' }))
                {
                    observable.Unsubscribe(monitorName, observer);
                    succeeded = true;

                    break;
                }
            }
            catch (Exception exception)
            {
                Logging.LoggingManager.Post(Logging.AlertType.Error, "ControlHelper::TryUnsubscribe", $"Error unbinding '{name}' to a control.");
                Logging.LoggingManager.Post(Logging.AlertType.Error, "ControlHelper::TryUnsubscribe", exception);
                succeeded = false;
            }

            return succeeded;
        }

        public static void Verify(IObservable o, IList<IValue> valueList)
        {
        }
    }


}
