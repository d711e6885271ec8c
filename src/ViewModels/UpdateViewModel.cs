/*
 * One offered update: its version, the loader that installs it, and that loader's base address,
 * which is used to fetch a description filled in later.
 */
using System;
using Jalmenex.Updater;
using DevExpress.Mvvm.DataAnnotations;
using Updater.Classes;

namespace Updater.ViewModels
{
    [POCOViewModel]
    public class UpdateViewModel
    {
        public virtual Version Version { get; }

        public virtual string Description { get; set; }
        public string UpdatePath { get; }
        public LoaderOfUpdates Updater { get; }

        public UpdateViewModel(Version version, LoaderOfUpdates updater)
        {
            Updater = updater;
            Version = version;
            UpdatePath = updater.BaseAddress;
        }

        /// <summary>
        /// Shows the version as this item's text.
        /// </summary>
        public override string ToString()
        {
            return Version.ToString();
        }
    }
}
