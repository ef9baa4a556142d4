/*
 * Plain data holders for settings-pane setup: one object pairs a pane with a list of commands,
 * each command pairing a title with an action to run.
 */
using System;
using System.Collections.Generic;
using Windows.UI.ApplicationSettings;

namespace Windows8Accelerator.Core.Xaml.Helpers
{
    public class SettingsConfig
    {
        SettingsPane settingsPane;

        public SettingsPane SettingsPane
        {
            get { return settingsPane; }
            set { settingsPane = value; }
        }

        /// <summary>
        /// Starts null and is never created here, so callers must assign a list before adding
        /// commands.
        /// </summary>
        List<SettingsCommandHelper> commands;

        public List<SettingsCommandHelper> Commands
        {
            get { return commands; }
            set { commands = value; }
        }
    }

    public class SettingsCommandHelper
    {
        /// <summary>
        /// Nothing checks for null, so whoever runs it must check first.
        /// </summary>
        Action action;

        public Action Action
        {
            get { return action; }
            set { action = value; }
        }

        string title;

        public string Title
        {
            get { return title; }
            set { title = value; }
        }
    }
}
