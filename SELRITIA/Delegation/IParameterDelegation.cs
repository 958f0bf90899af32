/*
 * Contract shared by the control bindings: an auto-apply switch, applying values, resetting to
 * boot defaults, disconnecting and disposal.
 */
using System.Windows;
using System.Windows.Controls;

namespace Intel.SELRITIA.Delegation
{
   public interface IParameterDelegation
   {
      #region Properties

      bool AutoApply { get; set; }

      #endregion

      #region Methods

      void Dispose();

      void Disconnect();

      void Apply();

      void ResetStateAtBoot();

      #endregion

   }
}
