/*
 * Base for the app helper: a lazily created singleton, found by reflection, that declares
 * navigation and view-state members for a subclass to implement. It also saves and restores which
 * page the app was on. A subclass reports navigations through Frame_Navigated. SaveStateAsync
 * writes the page's type name and parameter to a binary file in local storage, and LoadStateAsync
 * reads that file back and navigates to the same page again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows8Accelerator.Core.Xaml.Storage;

namespace Windows8Accelerator.Core.Xaml.Helpers
{
    public abstract class AppHelperBase
    {
        /// <summary>
        /// One file in local storage holds the whole state dictionary, keyed by the two names
        /// below.
        /// </summary>
        private const string STATE_FILE = "__appstate__.bin";
        private const string PAGE_TYPE_KEY = "PageType";
        private const string PARAMETER_KEY = "Parameter";

        private static AppHelperBase _Instance = null;
        public static AppHelperBase Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // The first concrete subclass in this base class's assembly becomes the
                    // singleton; InternalInitialize runs once, right after it is created.
                    _Instance = AssemblyHelper.CreateInstanceOfAccelerator<AppHelperBase>();
                    _Instance.InternalInitialize();
                }

                return _Instance;
            }
        }

        /// <summary>
        /// Set together with CurrentPage and saved with it, so it must be serializable by
        /// ObjectPersister for SaveStateAsync to succeed.
        /// </summary>
        private object _CurrentParameter;

        public object CurrentPage { get; private set; }

        public abstract void RunOnUIAsync(Action action);
        public abstract Task NavigateAsync(Type pageType);
        public abstract Task NavigateAsync(Type pageType, object parameter);
        public abstract void TryUnsnap();
        public abstract ApplicationViewMode ApplicationViewMode { get; }
        protected abstract void InternalInitialize();
        public abstract Task NavigateBack();
        public abstract bool CanNavigateBack { get; }

        /// <summary>
        /// Remembers the page the app is on and its parameter, which SaveStateAsync writes.
        /// </summary>
        protected void Frame_Navigated(string navigationMode, object content, object parameter)
        {
            CurrentPage = content;
            _CurrentParameter = parameter;
        }

        public async Task SaveStateAsync()
        {
            // Before the first navigation there is nowhere to come back to.
            if (CurrentPage == null)
                return;

            var state = new Dictionary<string, object>();
            // The assembly-qualified name lets Type.GetType find the page type again in
            // LoadStateAsync.
            state[PAGE_TYPE_KEY] = CurrentPage.GetType().AssemblyQualifiedName;
            state[PARAMETER_KEY] = _CurrentParameter;

            await ObjectPersister.SaveAsync(STATE_FILE, StorageLocation.Local, state, ObjectPersisterFormat.Binary);
        }

        public async Task LoadStateAsync()
        {
            Dictionary<string, object> state;
            try
            {
                state = await ObjectPersister.LoadAsync<Dictionary<string, object>>(STATE_FILE, StorageLocation.Local, ObjectPersisterFormat.Binary);
            }
            catch (Exception)
            {
                // Nothing saved yet, or unreadable: start as usual.
                return;
            }

            object typeName;
            // The type name is checked to be a string because the dictionary values are plain
            // objects.
            if (state == null || !state.TryGetValue(PAGE_TYPE_KEY, out typeName) || !(typeName is string))
                return;

            // A name that does not resolve ends the restore without navigating.
            var pageType = Type.GetType((string)typeName);
            if (pageType == null)
                return;

            object parameter;
            // A missing parameter leaves the variable null, so navigation goes ahead without one.
            state.TryGetValue(PARAMETER_KEY, out parameter);

            await NavigateAsync(pageType, parameter);
        }
    }
}
