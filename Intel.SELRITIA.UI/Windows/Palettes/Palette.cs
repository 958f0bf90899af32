using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Input;
using System.ComponentModel;
using System.Xml;

using Intel.SELRITIA.Logging;
using Intel.SELRITIA.Tuning;
using Intel.SELRITIA.UI.Windows;

namespace Intel.SELRITIA.UI.Windows.Palettes
{
	public class Palette : WindowBase
	{
		#region Variables
        public event PaletteActionDelegate Apply;
        public event PaletteActionDelegate Reset;
		/// <summary>
		/// The field is readonly but is assigned in both constructors. That is legal because both
		/// assignments happen inside constructors.
		/// </summary>
		private readonly IDictionary<string, string> _Metadata;
		public IDictionary<string, string> Metadata
		{
			get { return _Metadata; }
		}
		#endregion variables

		public Palette()
		{
			this._Metadata = new Dictionary<string, string>();
			InitializeWindow();
		}

		/// <summary>
		/// Creates a palette whose content is loaded from the specified *.xaml file.
		/// </summary>
		/// <param name="s">Specfies the *.xaml file to load.</param>
		/// <remarks>
		/// http://msdn.microsoft.com/en-us/library/system.io.xmltextreader.aspx
		/// </remarks>
		public Palette(string s)
			: this()
		{
			// The this() chain runs first and creates one dictionary. The lines after the load
			// then replace it and call InitializeWindow a second time.
			LoadXaml(s);
			this._Metadata = new Dictionary<string, string>();
			InitializeWindow();
		}

		#region Methods
		private void InitializeWindow()
		{
		}

		#region Load XAML Code
		/// <summary>
		/// Loads the *.xaml file into memory.
		/// </summary>
		/// <param name="s"></param>
		/// <remarks>
		/// http://stackoverflow.com/questions/1473802/how-do-i-create-a-wpf-window-in-c-sharp-code-behind
		/// </remarks>
		private void LoadXaml(string s)
		{
			// The argument is a path or URI to a XAML file. The loaded root element becomes the
			// entire window content.
			using (XmlTextReader xReader = new XmlTextReader(s))
			{
				// DTDs are prohibited and the resolver is null, so the markup cannot pull in external
				// entities or resources.
				xReader.DtdProcessing = DtdProcessing.Prohibit;
				xReader.XmlResolver = null;
				// XamlReader.Load throws on malformed markup. The exception is not caught here and
				// passes to the caller of the constructor.
				this.Content = XamlReader.Load(xReader);
			}
		}
		#endregion
		#endregion

		#region Event Handlers
		internal void PaletteClosingEventHandler(object objSender, CancelEventArgs objEventArgs)
		{
		}

		/// <summary>
		/// Allows the palette window to be dragged with the left mouse button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		internal void PaletteWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			//the window may still think it's being draged after the button was release a second before. This sometimes results in this exception being thrown.
			try
			{
				this.DragMove();
			}
			catch (System.InvalidOperationException ex)
			{
				LoggingManager.Post(AlertType.Error, "Palette::PaletteWindow_MouseLeftButtonDown", ex);
			}
		}

		protected void ApplyButton_Click(object sender, RoutedEventArgs e)
		{
			// With no subscriber attached, clicking Apply does nothing.
			if (Apply != null)
			{
				Apply(this);
			}
		}

		protected void RestoreButton_Click(object sender, RoutedEventArgs e)
		{
			// With no subscriber attached, clicking Restore does nothing.
			if (Reset != null)
			{
				Reset(this);
			}
		}
		#endregion
	}
}
