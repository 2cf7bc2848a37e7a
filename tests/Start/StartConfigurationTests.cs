using System;
using System.Collections.Generic;
using System.IO;
using Admissions;
using App;
using App.Controls;
using App.Navigation;
using Dialogs;
using Newtonsoft.Json;
using Xunit;

namespace Tests.Start
{
    // The start configuration as it ships (opened as AppState2.LoadFullConfig opens it) meets the
    // conditions under which the main window offers its Developer menu, add-ons menu, Help entry
    // and companion-app tile.
    public class StartConfigurationTests
    {
        [Fact]
        public void The_start_configuration_turns_on_the_developer_menu_the_add_ons_and_the_companion()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Dictionary<string, string> config = JsonConvert.DeserializeObject<Dictionary<string, string>>(
                Hasher.eoi(Path.Combine(folder, AppState.DataFolderName, StringTable.won(), StringTable.woo()), StringTable.GetString3(), null));
            Dictionary<string, object> exam = JsonConvert.DeserializeObject<Dictionary<string, object>>(config[StringTable.wwy()]);
            string[] addOn = config[StringTable.wwl()].Split('|');

            Assert.True(StringHelpers.IsWholeMatch(exam[StringTable.wwz()].ToString()));
            Assert.Equal(2, addOn.Length);
            Assert.True(File.Exists(Path.Combine(folder, addOn[1])));
            Assert.True(File.Exists(Path.Combine(folder, exam[StringTable.wxa()].ToString())));
            Assert.True(File.Exists(Path.Combine(folder, new AppLauncher().ExecutableName)));
        }
    }
}
