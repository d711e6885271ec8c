// Working replacement for the maker's update library Jalmenex.Updater, which no registry serves,
// written from what Updater calls. It reads config.cfg from an update folder, compares it with the
// one recorded by the last download, and downloads the files that it names.
//
// config.cfg is this replacement's own format: one executable a non-empty line,
// "file name;version;command arguments", the arguments optional, e.g. "Setup.exe;2.6.0;/S".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmenex.Updater
{
    /// <summary>
    /// Is told what a download does.
    /// </summary>
    public interface IHost
    {
        void SetText(string text);
    }

    /// <summary>
    /// One executable named in config.cfg.
    /// </summary>
    public class Parameter
    {
        /// <summary>
        /// The file's name; after a successful Run, the downloaded file's full path.
        /// </summary>
        public string Name { get; set; }
        public string Version { get; set; }
        public string CommandArguments { get; set; }
        /// <summary>
        /// Null, or why the download failed.
        /// </summary>
        public string Error { get; set; }
    }

    public class ListEventArgs<T> : EventArgs
    {
        public ListEventArgs(List<T> list)
        {
            List = list;
        }

        public List<T> List { get; }
    }

    public class LoaderOfUpdates
    {
        private const string ConfigFileName = "config.cfg";
        private readonly string _localFolder;
        private List<Parameter> _parameters = new List<Parameter>();
        private string _config;

        /// <param name="baseAddress">An update folder ending in '/': an http(s) or file URL, or a folder path.</param>
        /// <param name="localFolder">The folder beside the program that downloads go to.</param>
        public LoaderOfUpdates(string baseAddress, string localFolder)
        {
            BaseAddress = baseAddress;
            _localFolder = localFolder;
        }

        public string BaseAddress { get; }

        public event EventHandler<ListEventArgs<Parameter>> AllTasksCompleted;

        public IAsyncResult BeginOpenFile(string fileName, AsyncCallback callback, object state)
        {
            var task = Task.Factory.StartNew(s => Open(BaseAddress + fileName), state);
            if (callback != null)
                task.ContinueWith(t => callback(t));
            return task;
        }

        /// <summary>
        /// Throws what opening the file threw.
        /// </summary>
        public Stream EndOpenFile(IAsyncResult asyncResult)
        {
            return ((Task<Stream>)asyncResult).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Reads config.cfg, replacing what was read before.
        /// </summary>
        public void AnalyzeConfigFile(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                var config = reader.ReadToEnd();
                _parameters = Parse(config);
                _config = config;
            }
        }

        public IEnumerable<Parameter> GetExecutableParameters()
        {
            return _parameters;
        }

        /// <summary>
        /// True when config.cfg named something, and either nothing was downloaded before or its
        /// first version is above the one recorded by the last download.
        /// </summary>
        public bool ExistUpdates(string baseDirectory)
        {
            if (!_parameters.Any())
                return false;
            var recorded = Path.Combine(baseDirectory, _localFolder, ConfigFileName);
            if (!File.Exists(recorded))
                return true;
            var installed = Parse(File.ReadAllText(recorded));
            return !installed.Any() || new Version(_parameters[0].Version) > new Version(installed[0].Version);
        }

        /// <summary>
        /// Reads address + fileName in the background, then calls onLoaded or onError.
        /// </summary>
        public static void LoadFileAsync(string address, string fileName, Action<Stream> onLoaded, Action<Exception> onError)
        {
            Task.Run(() => Open(address + fileName)).ContinueWith(t =>
            {
                if (t.IsFaulted)
                    onError(t.Exception.GetBaseException());
                else
                    onLoaded(t.Result);
            });
        }

        /// <summary>
        /// Returns at once. In the background, downloads each file into baseDirectory/localFolder,
        /// records config.cfg there when all succeeded, then raises AllTasksCompleted on the
        /// synchronization context that called Run.
        /// </summary>
        public void Run(string baseDirectory, IHost host)
        {
            var context = SynchronizationContext.Current ?? new SynchronizationContext();
            Task.Run(() =>
            {
                var folder = Path.Combine(baseDirectory, _localFolder);
                foreach (var parameter in _parameters)
                {
                    var fileName = Path.GetFileName(parameter.Name);
                    var target = Path.Combine(folder, fileName);
                    parameter.Error = null;
                    host.SetText($"Downloading {fileName}");
                    try
                    {
                        Directory.CreateDirectory(folder);
                        using (var source = Open(BaseAddress + fileName))
                        using (var file = File.Create(target))
                        {
                            source.CopyTo(file);
                        }
                        parameter.Name = target;
                    }
                    catch (Exception e)
                    {
                        parameter.Error = e.Message;
                    }
                }
                if (_parameters.All(p => p.Error == null))
                    File.WriteAllText(Path.Combine(folder, ConfigFileName), _config);
                context.Post(s => AllTasksCompleted?.Invoke(this, new ListEventArgs<Parameter>(_parameters)), null);
            });
        }

        private static List<Parameter> Parse(string config)
        {
            return config.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(line => line.Trim().Length > 0)
                .Select(line => line.Split(';'))
                .Select(fields => new Parameter
                {
                    Name = fields[0].Trim(),
                    Version = fields[1].Trim(),
                    CommandArguments = fields.Length > 2 ? fields[2].Trim() : null
                })
                .ToList();
        }

        private static Stream Open(string address)
        {
            Uri uri;
            if (!Uri.TryCreate(address, UriKind.Absolute, out uri))
                uri = new Uri(Path.GetFullPath(address));
            return WebRequest.Create(uri).GetResponse().GetResponseStream();
        }
    }
}
