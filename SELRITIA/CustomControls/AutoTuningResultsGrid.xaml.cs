/*
 * One row of a tuning result table that shows a task name next to its default, original and active
 * values. Each property reads and writes its label directly, so the row keeps no separate state,
 * and the constructors fill all four values after the markup is loaded.
 */
namespace Intel.SELRITIA.CustomControls
{
    /// <summary>
    /// Interaction logic for AutoTuningResultsGrid.xaml
    /// </summary>
    public partial class AutoTuningResultsGrid
    {
        #region Public Methods

        public AutoTuningResultsGrid()
        {
            this.InitializeComponent();
        }

        public AutoTuningResultsGrid(string strTask, string strDefault, string strOriginal, string strActive)
            : this()
        {
            this.Task = strTask;
            this.Default = strDefault;
            this.Original = strOriginal;
            this.Active = strActive;
        }

        /// <summary>
        /// A sub-result gets a 20-unit left margin on the task label, so it appears indented under
        /// its parent row; false keeps the margin from the markup.
        /// </summary>
        public AutoTuningResultsGrid(string strTask, string strDefault, string strOriginal, string strActive, bool bSubResult)
            : this()
        {
            this.Task = strTask;
            this.Default = strDefault;
            this.Original = strOriginal;
            this.Active = strActive;

            if (bSubResult == true)
            {
                this.lblTask.Margin = new System.Windows.Thickness(20, 0, 0, 0);
            }
        }

        #endregion

        #region Public Properties

        public string Task
        {
            get
            {
                return(this.lblTask.Text);
            }
            set
            {
                this.lblTask.Text = value;
            }
        }

        /// <summary>
        /// Task uses a text block's Text, while the value columns store Content and cast it back to
        /// string, so a getter throws if Content holds a non-string.
        /// </summary>
        public string Default
        {
            get
            {
                return (string)(this.lblDefault.Content);
            }
            set
            {
                this.lblDefault.Content = value;
            }
        }

        public string Original
        {
            get
            {
                return (string)(this.lblOriginal.Content);
            }
            set
            {
                this.lblOriginal.Content = value;
            }
        }
           
        public string Active
        {
            get
            {
                return (string)(this.lblActive.Content);
            }
            set
            {
                this.lblActive.Content = value;
            }
        }

        #endregion
    } 
}
