/*
 * Tests of the browser component's plain logic: how the view model normalises an address before
 * navigating, and that its Go and Print commands stay disabled while it has no engine. WPF is
 * missing under Mono, so the view model is made without its constructor (which builds a WPF
 * engine); an engine of the tests' own can't be loaded either (IBrowserEngine names
 * FrameworkElement), so navigation itself is followed through the code.
 */
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;

namespace EdgeBrowserComponent.Tests
{
    public class BrowserTests
    {
        [Theory]
        [InlineData("example.org/page", "http://example.org/page")]
        [InlineData("https://example.org/a", "https://example.org/a")]
        [InlineData(@"\\server\share\page.htm", @"\\server\share\page.htm")]
        public void Address_without_scheme_or_UNC_gets_http(string address, string expected)
        {
            var vm = FormatterServices.GetUninitializedObject(typeof(BrowserComponentViewModel));
            var format = typeof(BrowserComponentViewModel).GetMethod("_formatAddress", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.Equal(expected, format.Invoke(vm, new object[] { address }));
        }

        [Theory]
        [InlineData(nameof(BrowserComponentViewModel.GoToAddressCommand))]
        [InlineData(nameof(BrowserComponentViewModel.PrintCommand))]
        public void Command_without_engine_cannot_execute(string name)
        {
            // No engine, as after a missing Edge runtime in production; the base constructor sets
            // up the command cache.
            var vm = (BrowserComponentViewModel)FormatterServices.GetUninitializedObject(typeof(BrowserComponentViewModel));
            typeof(FENLEVEL.VC.Common.UI.ViewModelBase).GetConstructor(System.Type.EmptyTypes).Invoke(vm, null);
            vm.Address = "example.org";
            var command = (System.Windows.Input.ICommand)typeof(BrowserComponentViewModel).GetProperty(name).GetValue(vm);
            Assert.False(command.CanExecute(null));
        }
    }
}
