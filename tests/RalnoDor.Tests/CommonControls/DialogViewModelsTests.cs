using System.Collections.Generic;
using System.Linq;
using RalnoDor.Common.Model;
using RalnoDor.CommonControls.UI.GetValueViews;
using RalnoDor.Utilities;
using RevitHost;
using Xunit;

namespace RalnoDor.Tests.CommonControls
{
    /// <summary>
    /// The view models and checks of part 002's dialogs: picking one item of a list, asking for a number, and the file
    /// name check of asking for a text value. The WPF windows themselves do not run under Mono.
    /// </summary>
    public class DialogViewModelsTests
    {
        [Fact]
        public void AnItemIsPickedFromTheListTheFilterTextLeaves()
        {
            var viewModel = new SelectItemViewModel<int>(new List<DisplayModel<int>> { new DisplayModel<int>("Steel", 1), new DisplayModel<int>("Stone", 2), new DisplayModel<int>("Wood", 3) });
            var closed = new List<bool>();
            viewModel.Close += closed.Add;

            viewModel.FilterText = "ST";
            Assert.Equal(new[] { "Steel", "Stone" }, viewModel.Items.Select(x => x.DisplayName));
            Assert.False(viewModel.OkCommand.CanExecute(null));

            viewModel.SelectedItem = viewModel.Items[1];
            Assert.True(viewModel.OkCommand.CanExecute(null));
            viewModel.OkCommand.Execute(null);
            viewModel.CancelCommand.Execute(null);

            Assert.Equal(2, viewModel.SelectedItem.Value);
            Assert.Equal(new[] { true, false }, closed);
        }

        /// <summary>
        /// OK is refused while the view reports an input error, and is asked again as errors come and go.
        /// </summary>
        [Fact]
        public void ANumberIsAskedForAndOkWaitsForValidInput()
        {
            var viewModel = new GetIntValueViewModel(5);
            var closed = new List<bool>();
            var asked = 0;
            viewModel.Close += closed.Add;
            viewModel.OkCommand.CanExecuteChanged += (s, e) => asked++;

            viewModel.SetUIValidationError(nameof(viewModel.Number), true);
            Assert.False(viewModel.OkCommand.CanExecute(null));
            viewModel.SetUIValidationError(nameof(viewModel.Number), false);
            viewModel.Number = 7;
            Assert.True(viewModel.OkCommand.CanExecute(null));
            viewModel.OkCommand.Execute(null);

            Assert.Equal((7, 3), (viewModel.Number, asked));
            Assert.Equal(new[] { true }, closed);
        }

        /// <summary>
        /// Asking for a file name refuses a blank name and names with characters a file name may not hold, and tells
        /// the user where asked to.
        /// </summary>
        [Theory]
        [InlineData("Walls 2nd floor", true)]
        [InlineData("  ", false)]
        [InlineData("Walls: 2", false)]
        [InlineData("Walls/2", false)]
        public void AFileNameIsChecked(string name, bool valid)
        {
            using (var dialogs = new DialogCloser())
            {
                Assert.Equal(valid, FileNameUtils.IsFileNameValid(name, false));
                Assert.Equal(valid, FileNameUtils.IsFileNameValid(name, true));
                Assert.Equal(valid ? 0 : 1, dialogs.Dialogs.Count);
            }
        }
    }
}
