using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Intel.SELRITIA.Preferences;

namespace Intel.SELRITIA.UI.Controls
{
	/// <summary>
	/// Interaction logic for AutoTuningResultsGrid.xaml
	/// </summary>
	public partial class AutoTuningResultsGrid : UserControl
	{
		#region VariableDeclarations
		/// <summary>
		/// Each property reads and writes its named element directly. The three Label-backed
		/// getters cast Content to string, so any non-string Content makes the cast throw.
		/// </summary>
		public string Task
		{
			get { return lblTask.Text; }
			set { lblTask.Text = value; }
		}

		public string Default
		{
			get { return (string)lblDefault.Content; }
			set { lblDefault.Content = value; }
		}

		public string Original
		{
			get { return (string)lblOriginal.Content; }
			set { lblOriginal.Content = value; }
		}

		public string Active
		{
			get { return (string)lblActive.Content; }
			set { lblActive.Content = value; }
		}


		#endregion VariableDeclarations

		#region ClassFunctions
		/// <summary>
		/// Default constructor
		/// </summary>
		public AutoTuningResultsGrid()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="strTask">task name</param>
		/// <param name="strDefault">default value</param>
		/// <param name="strOriginal">original value</param>
		/// <param name="strActive">active or actual value</param>
		public AutoTuningResultsGrid(string strTask, string strDefault, string strOriginal, string strActive)
			: this()
		{
			// Values are assigned after InitializeComponent, because the named elements exist only
			// after it runs.
			Task = strTask;
			Default = strDefault;
			Original = strOriginal;
			Active = strActive;
		}

		// Used by Advanced auto tuning result window to show which task is subtask
		public AutoTuningResultsGrid(string strTask, string strDefault, string strOriginal, string strActive, bool bSubResult)
			: this()
		{
			Task = strTask;
			Default = strDefault;
			Original = strOriginal;
			Active = strActive;

			// Only modify Margin only when this task is subtask
			if (bSubResult == true)
			{
				// Indenting the task text by 20 units marks the row as a subtask. Top-level rows
				// keep the margin from markup.
				lblTask.Margin = new Thickness(20, 0, 0, 0);
			}
		}
		#endregion ClassFunctions
	}
}
