using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.UI;

namespace SelvoVel.FluentReader
{
    /// <summary>
    /// Builds the activity's chain of modules from its JSON description:
    /// {"StartModule": id, "Modules": [{"ModuleID": id, "Module": class name, "Arguments": {...},
    /// "Properties": {...}, "FromDataset": {...}, "Connections": {...}}]}.
    /// Each module is made by its class name; a constructor parameter takes the activity's manager
    /// or factory of its type, or the value named after it in "Arguments". "Properties" sets
    /// properties by name, "FromDataset" sets a property to the data set's value of the key it
    /// names, and "Connections" links each named connection to the module of that ModuleID.
    /// A media value is its name in the activity's media set, made once a name: a graphic, audio
    /// or video after the type it is given to.
    /// </summary>
    public class ModuleDeserializer
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly IGraphicFactory _graphicFactory;
        private readonly IAudioFactory _audioFactory;
        private readonly IVideoFactory _videoFactory;
        private readonly IMediaSet _mediaSet;
        private readonly IAudioManager _audioManager;
        private readonly int _dataSet;

        /// <summary>
        /// The managers and factories a module's constructor may ask for, by their type.
        /// </summary>
        private readonly Dictionary<Type, object> _dependencies;

        private readonly Dictionary<string, IGraphic> _graphics = new Dictionary<string, IGraphic>();
        private readonly Dictionary<string, IAudio> _audios = new Dictionary<string, IAudio>();
        private readonly Dictionary<string, IVideo> _videos = new Dictionary<string, IVideo>();
        private readonly Dictionary<string, IActivityModule> _modules = new Dictionary<string, IActivityModule>();
        private readonly List<IActivityModule> _allModules = new List<IActivityModule>();

        public ModuleDeserializer(IDynamicDataProvider dynamicDataProvider, IGraphicFactory graphicFactory, IAudioFactory audioFactory,
            IVideoFactory videoFactory, ITextFactory textFactory, IMediaSet mediaSet, IStateManager stateManager, IAudioManager audioManager,
            IRecordingManager recordingManager, IRecordingsUploader recordingsUploader, IActivityTimerFactory activityTimerFactory,
            ITimeOutManager timeOutManager, INavBar navBar, int dataSet)
        {
            _dynamicDataProvider = dynamicDataProvider;
            _graphicFactory = graphicFactory;
            _audioFactory = audioFactory;
            _videoFactory = videoFactory;
            _mediaSet = mediaSet;
            _audioManager = audioManager;
            _dataSet = dataSet;
            _dependencies = new Dictionary<Type, object>
            {
                { typeof(IStateManager), stateManager },
                { typeof(IAudioManager), audioManager },
                { typeof(ITimeOutManager), timeOutManager },
                { typeof(INavBar), navBar },
                { typeof(ITextFactory), textFactory },
                { typeof(IRecordingManager), recordingManager },
                { typeof(IRecordingsUploader), recordingsUploader },
                { typeof(IActivityTimerFactory), activityTimerFactory }
            };
        }

        /// <summary>
        /// The module the chain starts at; null until Deserialize.
        /// </summary>
        public IActivityModule StartModule { get; private set; }

        /// <summary>
        /// Every module made, in the order of the file.
        /// </summary>
        public IEnumerable<IActivityModule> AllModules
        {
            get { return _allModules; }
        }

        /// <summary>
        /// Makes the modules of the description and links them; datasetData holds the values that
        /// "FromDataset" names.
        /// </summary>
        public void Deserialize(string json, IDictionary<string, object> datasetData)
        {
            var description = _dynamicDataProvider.LoadJson<Dictionary<string, object>>(json);
            var moduleDescriptions = _dynamicDataProvider.ToArrayOfDictionaries(description["Modules"]);

            // All modules are made first, so a connection may name a module further down the file.
            foreach (var moduleDescription in moduleDescriptions)
            {
                var moduleId = moduleDescription["ModuleID"].ToString();
                var module = CreateModule(moduleDescription["Module"].ToString(), Section(moduleDescription, "Arguments"));
                SetProperty(module, "ModuleID", moduleId);

                foreach (var property in Section(moduleDescription, "Properties"))
                {
                    SetProperty(module, property.Key, property.Value);
                }
                foreach (var property in Section(moduleDescription, "FromDataset"))
                {
                    SetProperty(module, property.Key, datasetData[property.Value.ToString()]);
                }
                _modules.Add(moduleId, module);
                _allModules.Add(module);
            }

            foreach (var moduleDescription in moduleDescriptions)
            {
                var module = _modules[moduleDescription["ModuleID"].ToString()];
                foreach (var connection in Section(moduleDescription, "Connections"))
                {
                    module.GetType().GetProperty(connection.Key).SetValue(module, Module(connection.Value.ToString()));
                }
            }

            StartModule = Module(description["StartModule"].ToString());
        }

        /// <summary>
        /// The length of the chain's videos, in milliseconds.
        /// </summary>
        public double VideoDuration()
        {
            return _videos.Values.Sum(video => video.Duration.TotalMilliseconds);
        }

        private IActivityModule CreateModule(string className, Dictionary<string, object> arguments)
        {
            var type = typeof(ModuleDeserializer).Assembly.GetType(typeof(ModuleDeserializer).Namespace + "." + className);
            if (type == null || !typeof(IActivityModule).IsAssignableFrom(type))
                throw new ArgumentException(string.Format("FluentReader (data set {0}): no activity module {1}", _dataSet, className));

            var constructor = type.GetConstructors().Single();
            var values = constructor.GetParameters().Select(parameter =>
            {
                if (arguments.ContainsKey(parameter.Name))
                    return ToValue(arguments[parameter.Name], parameter.ParameterType);
                if (_dependencies.ContainsKey(parameter.ParameterType))
                    return _dependencies[parameter.ParameterType];
                if (parameter.IsOptional)
                    return parameter.DefaultValue;
                throw new ArgumentException(string.Format("FluentReader (data set {0}): {1} needs its argument {2}", _dataSet, className, parameter.Name));
            }).ToArray();
            return (IActivityModule)constructor.Invoke(values);
        }

        private IActivityModule Module(string moduleId)
        {
            IActivityModule module;
            if (!_modules.TryGetValue(moduleId, out module))
                throw new ArgumentException(string.Format("FluentReader (data set {0}): no module {1}", _dataSet, moduleId));
            return module;
        }

        private Dictionary<string, object> Section(Dictionary<string, object> moduleDescription, string name)
        {
            return moduleDescription.ContainsKey(name) ? _dynamicDataProvider.ToDictionary(moduleDescription[name]) : new Dictionary<string, object>();
        }

        private void SetProperty(IActivityModule module, string name, object value)
        {
            var property = module.GetType().GetProperty(name);
            property.SetValue(module, ToValue(value, property.PropertyType));
        }

        /// <summary>
        /// A JSON value as the given type: media by name (an array of them by their names), any
        /// other type as the JSON reads into it.
        /// </summary>
        private object ToValue(object value, Type type)
        {
            if (type.IsArray && IsMedia(type.GetElementType()))
            {
                var names = JArray.FromObject(value);
                var array = Array.CreateInstance(type.GetElementType(), names.Count);
                for (var i = 0; i < names.Count; i++)
                {
                    array.SetValue(ToValue(names[i].ToString(), type.GetElementType()), i);
                }
                return array;
            }
            if (type == typeof(IAudio))
                return Audio(value.ToString());
            if (type == typeof(IVideo))
                return Video(value.ToString());
            if (IsMedia(type))
                return Sprite(value.ToString());
            return JToken.FromObject(value).ToObject(type);
        }

        private static bool IsMedia(Type type)
        {
            return type == typeof(IAudio) || type == typeof(IVideo) || type.IsAssignableFrom(typeof(IGraphic));
        }

        private IAudio Audio(string name)
        {
            if (!_audios.ContainsKey(name))
                _audios[name] = _audioFactory.Create(_mediaSet, name, AudioType.L2);
            return _audios[name];
        }

        /// <summary>
        /// Made hidden: the module that shows it places it.
        /// </summary>
        private IVideo Video(string name)
        {
            if (!_videos.ContainsKey(name))
            {
                _videos[name] = _videoFactory.Create(_audioManager, _mediaSet, name);
                _videos[name].Visible = false;
            }
            return _videos[name];
        }

        /// <summary>
        /// The video or graphic of that name, a graphic (made hidden) when there is none yet.
        /// </summary>
        private ISprite Sprite(string name)
        {
            if (_videos.ContainsKey(name))
                return _videos[name];
            if (!_graphics.ContainsKey(name))
                _graphics[name] = _graphicFactory.Create(_mediaSet, name, null, false, false);
            return _graphics[name];
        }
    }
}
