/*
 * Code-behind for a dialog that asks for a text value, where ShowDialog fills the title, label and
 * text box and blocks until the window closes, and UserValue then returns the text box contents
 * untrimmed. OK first rejects a trimmed value equal to a reserved name with a warning box, then,
 * if CheckIsValidFileName is set, rejects a trimmed value that fails the file-name check, and in
 * both cases the window stays open. Passing setLocationByMouse true switches to manual startup
 * location and positions the window on Loaded.
 */
using RalnoDor.Common.UI;
using RalnoDor.Utilities;
using RalnoDor.Utilities.FileUtils;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RalnoDor.CommonControls.UI.GetValueViews
{

	public partial class GetValue 
	{
		public List<string> ReservedNames
		{
			get
			{
				return _reservedNames;
			}

			set
			{
				_reservedNames = value;
			}
		}

		public string UserValue
        {
            get
            {
				return tbValue.Text;
            }
        }

		public bool CheckIsValidFileName { get; set; }

		public GetValue(bool setLocationByMouse = false)
		{
			_setLocationByMouse = setLocationByMouse;

			this.InitializeComponent();

			if (setLocationByMouse)
			{
				this.Loaded += OnLoaded;
				WindowStartupLocation = WindowStartupLocation.Manual;
			}
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (_setLocationByMouse)
			{
				WindowStateSettingsHelper.SetFormLocationByMouse(this);
			}
		}

		List<string> _reservedNames;
		bool _setLocationByMouse;

		private void buttonOK_Click(object sender, RoutedEventArgs e)
		{
			if (!CollectionUtils.IsNullOrEmptyIList(_reservedNames))
			{
				// The match is exact and case-sensitive against the trimmed text, so "Name "
				// matches a reserved "Name" while "name" does not.
				if (_reservedNames.Any(x => x == this.tbValue.Text.Trim()))
				{
					MessageBox.Show(Ac.Mui.Localization.GetString("messageEnterUniqueName"), this.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
					e.Handled = false;
					return;
				}
			}

			if (CheckIsValidFileName)
			{
				if (!FileNameUtils.IsFileNameValid(this.tbValue.Text.Trim(), true))
				{
					e.Handled = false;
					return;
				}
			}

			this.DialogResult = true;
			this.Close();
		}

		private void buttonCancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

        public bool? ShowDialog(string title, string displayText, string initialValue)
        {
			this.Title = title;
			this.labelValue.Content = displayText;
			this.tbValue.Text = initialValue;  
            return this.ShowDialog();
		}

    }

}
