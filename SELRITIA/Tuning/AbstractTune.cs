/*
 * Base for tuning classes that hold a performance tuning client; Disconnect does nothing unless
 * overridden.
 */
namespace Intel.SELRITIA.Tuning
{
   public abstract class AbstractTune
   {
      protected Intel.PerfTune.Client.PerfTuneClient m_objClient;

      public AbstractTune(Intel.PerfTune.Client.PerfTuneClient objClient)
      {
         m_objClient = objClient;
      }

      public virtual void Disconnect()
      {
      }
   }
}
