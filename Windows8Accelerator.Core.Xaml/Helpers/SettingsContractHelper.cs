/*
 * Builds the Windows settings pane entries from commands registered for one page or for all pages.
 * Each registered page gets a config that holds the current view's pane and its own command list.
 * The pane's CommandsRequested handler is subscribed when the config is created and unsubscribed
 * when the page unloads. When the pane asks for commands, the matching config's commands are added
 * first, then the all-pages commands, skipping any title already present. Each pane entry carries
 * its helper as Id, so invoking the entry runs that helper's action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.ApplicationSettings;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
namespace Windows8Accelerator.Core.Xaml.Helpers
{
    public static class SettingsContractHelper
    {
        /// <summary>
        /// Keyed by page; a page has an entry exactly while its CommandsRequested subscription is
        /// active, since both are set up and removed together.
        /// </summary>
        private static Dictionary<Page, SettingsConfig> SettingsConfigs = new Dictionary<Page, SettingsConfig>();
        private static List<SettingsCommandHelper> AllPagesCommands = new List<SettingsCommandHelper>();
        private static void UnsubscribeForCommandsRequested(Page page)
        {
            if (SettingsConfigs.ContainsKey(page))
            {
                SettingsConfigs[page].SettingsPane.CommandsRequested -= CommandsRequested;
                SettingsConfigs.Remove(page);
            }
        }
        private static void page_Unloaded(object sender, RoutedEventArgs e)
        {
            UnsubscribeForCommandsRequested((Page)sender);
        }
        private static void CommandsRequested(SettingsPane sender, SettingsPaneCommandsRequestedEventArgs args)
        {
            // Takes the first config whose pane equals the sender; with no match nothing is added,
            // not even the all-pages commands.
            var config = SettingsConfigs.Values.Where(c => c.SettingsPane.Equals(sender)).FirstOrDefault();
            if (config != null)
            {
                // Page commands are added before all-pages commands, so a page command wins over
                // an all-pages command with the same title.
                foreach (var command in config.Commands)
                    AddCommand(args, command);
                foreach (var command in AllPagesCommands)
                    AddCommand(args, command);
            }
        }
        private static void AddCommand(SettingsPaneCommandsRequestedEventArgs args, SettingsCommandHelper command)
        {
            // Duplicates are judged only by title among entries whose Id is a helper; two commands
            // titled "About" give one pane entry.
            if (!args.Request.ApplicationCommands.Any(ac => ac.Id is SettingsCommandHelper && ((SettingsCommandHelper)ac.Id).Title == command.Title))
            {
                var applicationCommand = new SettingsCommand(command, command.Title, onSettingsCommand);
                args.Request.ApplicationCommands.Add(applicationCommand);
            }
        }
        private static void onSettingsCommand(Windows.UI.Popups.IUICommand command)
        {
            // AddCommand stored the helper as the command Id, so the cast recovers the action to
            // run.
            var commandHelper = command.Id as SettingsCommandHelper;
            commandHelper.Action();
        }
        public static void AddSettingsLink(string title, Page page, bool registerInAllPages, Uri uri)
        {
            AddSettingsCommand(title, page, registerInAllPages, () => Windows.System.Launcher.LaunchUriAsync(uri));
        }
        public static void AddSettingsCommand(string title, Page page, bool registerInAllPages, Action action)
        {
            InitializeSettingsPane(page);
            // The page list is reached through the dictionary, so this branch needs a non-null
            // page; InitializeSettingsPane creates entries only for non-null pages.
            if (!registerInAllPages)
                SettingsConfigs[page].Commands.Add(new SettingsCommandHelper() { Title = title, Action = action });
            else
            {
                AllPagesCommands.Add(new SettingsCommandHelper() { Title = title, Action = action });
                // Without a frame, only pages already registered show the all-pages commands.
                if (AppHelper.Frame != null)
                {
                    AppHelper.Frame.Navigated += Frame_Navigated;
                }
            }
        }
        public static void RemoveSettingsCommand(string title, Page page)
        {
            SettingsCommandHelper command;
            InitializeSettingsPane(page);
            // Only the first command with a matching title is removed from each list. A title can
            // match in both lists; with no page, only the all-pages list is searched.
            command = page == null ? null : SettingsConfigs[page].Commands.FirstOrDefault(c => c.Title.Equals(title));
            if (command != null)
                SettingsConfigs[page].Commands.Remove(command);
            command = AllPagesCommands.FirstOrDefault(c => c.Title.Equals(title));
            if (command != null)
                AllPagesCommands.Remove(command);
        }
        public static void InitializeSettingsPane(Page page)
        {
            if (page != null && !SettingsConfigs.ContainsKey(page))
            {
                SettingsConfigs[page] = new SettingsConfig { SettingsPane = SettingsPane.GetForCurrentView(), Commands = new List<SettingsCommandHelper>() };
                SettingsConfigs[page].SettingsPane.CommandsRequested += CommandsRequested;
                page.Unloaded += page_Unloaded;
            }
        }
        private static void Frame_Navigated(object sender, Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            var page = e.Content as Page;
            if (page != null)
            {
                // Same setup as InitializeSettingsPane, so pages reached by navigation show the
                // all-pages commands until they unload.
                if (!SettingsConfigs.ContainsKey(page))
                {
                    SettingsConfigs[page] = new SettingsConfig { SettingsPane = SettingsPane.GetForCurrentView(), Commands = new List<SettingsCommandHelper>() };
                    SettingsConfigs[page].SettingsPane.CommandsRequested += CommandsRequested;
                    page.Unloaded += page_Unloaded;
                }
            }
        }
    }
}
