using System;

namespace Intel.SELRITIA.Updates {

	public delegate void UpdateDelgate(IUpdate sender);

	/// <summary>
	/// A source of update notifications that the UpdateListener checks on its worker thread.
	/// </summary>
	public interface IUpdate : IDisposable {
		event UpdateDelgate Update;

		bool UpdateEnabled { get; }

		void CheckForUpdate();
	}
}
