/*
 * Keeps one avatar's appearance settings in memory, fills them from student data storage, and
 * writes them back there when the LetsGo button fires. The constructor first applies a copy of the
 * built-in defaults, then asks the data provider for the saved avatar; a successful reply goes
 * through SetAvatar. Public setters change CurrentAvatarData in place and then call SetAvatar with
 * it. SetAvatar hands a copy to SetAllProperties, which compares each field against the cached
 * backing fields, raises a per-field event for each one that differs, and then raises the general
 * change event. Each subscribe accessor first calls the new handler with the current value, so
 * late subscribers start in sync.
 */
using System;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Enum;
using ValneRex.Framework;
using Lanvania.Mercury.Utility;
using Newtonsoft.Json;
using Uniject.Impl;

namespace Lanvania.Mercury
{
    /// <summary>
    /// CurrentAvatarData is the object that gets saved, and the private backing fields are what
    /// getters and events report. SetAllProperties is the only code that moves values from the
    /// first to the second.
    /// </summary>
    public class AvatarData : IAvatarData
    {
        /// <summary>
        /// Used to request, receive and store the avatar value under the StudentDataKey.Avatar key.
        /// </summary>
        private readonly IStudentDataProvider _studentDataProvider;
        /// <summary>
        /// Its OnLetsGo event starts a save of the current avatar.
        /// </summary>
        private readonly ILetsGoButton _letsGoButton;
        /// <summary>
        /// Reports a stale saved format as an error and each save as a debug message.
        /// </summary>
        private readonly ILogger _logger;

        //Avatar Data
        private Color _skinColor;
        /// <summary>
        /// Backing fields are written only inside SetAllProperties. Getters and subscription
        /// replays read them, so after a setter changes CurrentAvatarData they hold the old value
        /// until SetAvatar has run.
        /// </summary>
        private Color _hairColor;
        private Color _eyeColor;
        private Color _shirtColor;
        private Color _shirtColor2;
        private Color _pantsColor;
        private Color _pantsColor2;
        private float _bodyThickness;
        private ShirtType _shirtType;
        private int _shirtPattern;
        private PantsType _pantsType;
        private int _pantsPattern;
        private int _hair;
        private int _glasses;
        private int _logo;
        private Color _shoeColor;
        private Color _hatColor;
        private Color _hatColor2;
        private float _pantsThickness;

        /// <summary>
        /// Fallback settings. SetAvatar(null) and the stale-data path never use this instance
        /// directly; each builds a new AvatarDataSerializable from it. The enum fields are stored
        /// as ints because the serializable type holds ShirtType and PantsType as int.
        /// </summary>
        private readonly AvatarDataSerializable _defaults = new AvatarDataSerializable()
        {
            SkinColor = new Color(123, 100, 78),
            HairColor = QuaviTix.Colors.White,
            EyeColor = new Color(120, 124, 125),
            ShirtColor = QuaviTix.Colors.White,
            ShirtColor2 = QuaviTix.Colors.Black,
            PantsColor = QuaviTix.Colors.White,
            PantsColor2 = QuaviTix.Colors.Black,
            BodyThickness = 0.5f,
            ShirtType = (int)ShirtType.SSlimS,
            ShirtPattern = 13,
            PantsType = (int)PantsType.Slimmish,
            PantsPattern = 13,
            Hair = 1,
            Glasses = 1,
            Logo = 74,
            ShoeColor = QuaviTix.Colors.Black,
            HatColor = QuaviTix.Colors.White,
            HatColor2 = QuaviTix.Colors.Black,
            PantsThickness = 1
        };

        /// <summary>
        /// Assigns the dependencies, puts the defaults in place, subscribes, and only then starts
        /// the async read. All the caching, notification and saving depends on this order.
        /// </summary>
        public AvatarData(ILogger logger, IStudentDataProvider studentDataProvider, ILetsGoButton letsGoButton)
        {
            _logger = logger;
            _studentDataProvider = studentDataProvider;
            _letsGoButton = letsGoButton;
            // Fills CurrentAvatarData before anything can read or save it, so the public setters
            // and SaveToStudentData never work on a null object. The backing fields start at their
            // type defaults, so for example Hair goes from 0 to 1 here and HairSet is raised for
            // it.
            SetAvatar(null);
            // The handler is attached before GetValueAsync is called, so a completion that arrives
            // right away is not missed.
            _studentDataProvider.OnGetValueCompleted += DataReceived;
            // The key is the enum member's name as a string, the same key that SaveToStudentData
            // and the stale-data path write to.
            _studentDataProvider.GetValueAsync(StudentDataKey.Avatar.ToString());
            // After this, each LetsGo signal saves whatever CurrentAvatarData holds at that
            // moment.
            _letsGoButton.OnLetsGo += LetsGo;
        }

        /// <summary>
        /// When we are ready to start the game, we save the Character Creation settings
        /// so that we can restore it in case of a crash
        /// </summary>
        private void LetsGo ()
        {
            // Only the LetsGo signal triggers a save. Property setters change memory alone and
            // write nothing to storage.
            SaveToStudentData();
        }

        // Called whenever the data from the database is completed.
        private void DataReceived(object sender, StudentDataProviderEventArgs e)
        {
            // On a failed read nothing changes, and the defaults applied in the constructor stay
            // in effect.
            if (e.Success)
            {
                AvatarDataSerializable avatarData = null;
                try
                {
                    // Deserializes the stored value into the current shape. A value saved in an
                    // older shape throws JsonSerializationException and goes to the catch below.
                    avatarData = e.GetValue<AvatarDataSerializable>();
                }
                catch (JsonSerializationException)
                {
                    // Overwrites the stored value with a new copy of the defaults so the next read
                    // succeeds. avatarData stays null, so the in-memory avatar is not touched here
                    // and keeps whatever it held before.
                    _studentDataProvider.SetValueAsync<AvatarDataSerializable>(StudentDataKey.Avatar.ToString(), new AvatarDataSerializable(_defaults));
                    _logger.Error("Student had an old version of Avatar Data saved. They'll have to recreate the avatar, but should be good going forward.");
                }


                // A null result, from the catch above or from a stored null, leaves the current
                // avatar unchanged.
                if (avatarData != null)
                {
                    SetAvatar(avatarData);
                }
            }
        }

        //Called when the game is ready to start - just in case there was some issue saving before
        private void SaveToStudentData()
        {
            // Logs at debug level on every call, even when the write below is skipped.
            _logger.Debug("Saving Student Avatar.");
            // _studentDataProvider is assigned only in the constructor and is already used there,
            // so this check only matters if that changes.
            if (_studentDataProvider != null)
            {
                // Passes the live CurrentAvatarData object, not a copy, into the async write.
                _studentDataProvider.SetValueAsync(StudentDataKey.Avatar.ToString(), CurrentAvatarData);
            }
        }
        
        /// <summary>
        /// This will update all of the cached public properties so that they match the newly 
        /// recieved <see cref="AvatarData"/>.
        /// </summary>
        /// <param name="data">Data to apply</param>
        private void SetAllProperties(AvatarDataSerializable data)
        {
            //Here we make sure that the public properties are the same as what was just parsed. 
            //If not, then we change the public getter and raise the event indicating it has changed.

            //Color Properties
            if (SkinColor != data.SkinColor)
            {
                // Example: if _skinColor is white and data.SkinColor is (123, 100, 78), the field
                // takes the new color and subscribers get it converted with ToUnityColor. Equal
                // colors produce no event. Every sender in this method is null.
                _skinColor = data.SkinColor;
                _skinColorSet.RaiseEvent(null, new ColorEventArgs(_skinColor.ToUnityColor(), TwoToneColorType.Color1));
            }

            if (HairColor != data.HairColor)
            {
                _hairColor = data.HairColor;
                _hairColorSet.RaiseEvent(null, new ColorEventArgs(_hairColor.ToUnityColor(), TwoToneColorType.Color1));
            }

            if (EyeColor != data.EyeColor)
            {
                _eyeColor = data.EyeColor;
                _eyeColorSet.RaiseEvent(null, new ColorEventArgs(_eyeColor.ToUnityColor(), TwoToneColorType.Color1));
            }
            
            if (ShirtColor != data.ShirtColor)
            {
                _shirtColor = data.ShirtColor;
                _shirtColorSet.RaiseEvent(null, new ColorEventArgs(_shirtColor.ToUnityColor(), TwoToneColorType.Color1));
            }

            if (ShirtColor2 != data.ShirtColor2)
            {
                _shirtColor2 = data.ShirtColor2;
                // Second colors of two-tone items are tagged Color2 and primary colors Color1, so
                // one handler can tell which slot to paint.
                _shirtColor2Set.RaiseEvent(null, new ColorEventArgs(_shirtColor2.ToUnityColor(), TwoToneColorType.Color2));
            }

            // Pattern ids are compared as plain ints, with no range check against any pattern
            // table.
            if (ShirtPattern != data.ShirtPattern)
            {
                _shirtPattern = data.ShirtPattern;
                // IDEventArgs carries the raw id. Handlers get the number as stored, such as 13
                // for the default pattern.
                _shirtPatternSet.RaiseEvent(null, new IDEventArgs(_shirtPattern));
            }

            if (PantsColor != data.PantsColor)
            {
                _pantsColor = data.PantsColor;
                _pantsColorSet.RaiseEvent(null, new ColorEventArgs(_pantsColor.ToUnityColor(), TwoToneColorType.Color1));
            }

            if (PantsColor2 != data.PantsColor2)
            {
                _pantsColor2 = data.PantsColor2;
                _pantsColor2Set.RaiseEvent(null, new ColorEventArgs(_pantsColor2.ToUnityColor(), TwoToneColorType.Color2));
            }

            if (PantsPattern != data.PantsPattern)
            {
                _pantsPattern = data.PantsPattern;
                _pantsPatternSet.RaiseEvent(null, new IDEventArgs(_pantsPattern));
            }

            //Float properties
            if (!Utilities.ApproximatelyEqual(BodyThickness, data.BodyThickness))
            {
                // Floats are compared with ApproximatelyEqual instead of !=, so a value that
                // differs only by rounding after a save and reload does not count as a change.
                _bodyThickness = data.BodyThickness;
                _bodyThicknessSet.RaiseEvent(null, new FloatEventArgs(_bodyThickness));
            }

            //Enum properties
            if (ShirtType != (ShirtType)data.ShirtType)
            {
                // The stored int is cast straight to ShirtType. An int that matches no named
                // member is still stored and passed on as that number.
                _shirtType = (ShirtType)data.ShirtType;
                _shirtTypeSet.RaiseEvent(null, new IDEventArgs((int)_shirtType));
            }

            // Compares on the int side rather than casting data.PantsType first; for an int-backed
            // enum both forms agree.
            if ((int)PantsType != data.PantsType)
            {
                _pantsType = (PantsType)data.PantsType;
                _pantsTypeSet.RaiseEvent(null, new IDEventArgs((int)_pantsType));
            }

            //Int properties
            if (Hair != data.Hair)
            {
                _hair = data.Hair;
                _hairSet.RaiseEvent(null, new IDEventArgs(_hair));
            }

            if (Glasses != data.Glasses)
            {
                _glasses = data.Glasses;
                _glassesSet.RaiseEvent(null, new IDEventArgs(_glasses));
            }

            if (Logo != data.Logo)
            {
                _logo = data.Logo;
                _logoSet.RaiseEvent(null, new IDEventArgs(_logo));
            }


            // The shoe and hat checks sit below the section headings but follow the same compare,
            // assign and raise pattern as the colors above.
            if (ShoeColor != data.ShoeColor)
            {
                _shoeColor = data.ShoeColor;
                _shoeColorSet.RaiseEvent(null, new ColorEventArgs(_shoeColor.ToUnityColor(), TwoToneColorType.Color1));
            }

            if (HatColor != data.HatColor)
            {
                _hatColor = data.HatColor;
                _hatColorSet.RaiseEvent(null, new ColorEventArgs(_hatColor.ToUnityColor(), TwoToneColorType.Color1));
            }

            if (HatColor2 != data.HatColor2)
            {
                _hatColor2 = data.HatColor2;
                _hatColor2Set.RaiseEvent(null, new ColorEventArgs(_hatColor2.ToUnityColor(), TwoToneColorType.Color2));
            }

            // Thickness fields use the approximate compare, so a value within rounding distance of
            // the cached one raises no event.
            if (!Utilities.ApproximatelyEqual(PantsThickness, data.PantsThickness))
            {
                _pantsThickness = data.PantsThickness;
                // After the field checks, the general change event is raised on every call, even
                // when no field differed.
                _pantsThicknessSet.RaiseEvent(null, new FloatEventArgs(_pantsThickness));
            }

            //Update the generic Avatar Changed event.
            _avatarChanged.RaiseAction();
        }

        /// <summary>
        /// The private delegates hold the subscribers. The public events below wrap them with
        /// custom accessors so that subscribing can also replay the current state.
        /// </summary>
        private event Action _avatarChanged;
        private event EventHandler<ColorEventArgs> _skinColorSet;
        private event EventHandler<ColorEventArgs> _hairColorSet;
        private event EventHandler<ColorEventArgs> _eyeColorSet;
        private event EventHandler<ColorEventArgs> _shirtColorSet;
        private event EventHandler<ColorEventArgs> _shirtColor2Set;
        private event EventHandler<ColorEventArgs> _pantsColorSet;
        private event EventHandler<ColorEventArgs> _pantsColor2Set;
        private event EventHandler<FloatEventArgs> _bodyThicknessSet;
        private event EventHandler<IDEventArgs> _shirtTypeSet;
        private event EventHandler<IDEventArgs> _shirtPatternSet;
        private event EventHandler<IDEventArgs> _pantsTypeSet;
        private event EventHandler<IDEventArgs> _pantsPatternSet;
        private event EventHandler<IDEventArgs> _hairSet;
        private event EventHandler<IDEventArgs> _glassesSet;
        private event EventHandler<IDEventArgs> _logoSet;
        private event EventHandler<ColorEventArgs> _shoeColorSet;
        private event EventHandler<ColorEventArgs> _hatColorSet;
        private event EventHandler<ColorEventArgs> _hatColor2Set;
        private event EventHandler<FloatEventArgs> _pantsThicknessSet;

        /// <summary>
        /// Subscribers to this event are told about each SetAllProperties pass, not about which
        /// field changed.
        /// </summary>
        public event Action AvatarChanged
        {
            add
            {
                // The handler runs before it is added. If it throws, the += below is never reached
                // and the handler stays unsubscribed.
                value(); //Raise the Action to get the current avatar
                _avatarChanged += value;
            }
            remove
            {
                _avatarChanged -= value;
            }
        }

        public event EventHandler<ColorEventArgs> SkinColorSet
        {
            add
            {
                // Replays the cached _skinColor, not CurrentAvatarData, so a new handler sees the
                // last applied value. Every color accessor below follows this pattern.
                value(null, new ColorEventArgs(_skinColor.ToUnityColor(), TwoToneColorType.Color1));
                _skinColorSet += value;
            }
            remove
            {
                _skinColorSet -= value;
            }
        }

        public event EventHandler<ColorEventArgs> HairColorSet
        {
            add
            {
                value(null, new ColorEventArgs(_hairColor.ToUnityColor(), TwoToneColorType.Color1));
                _hairColorSet += value;
            }
            remove
            {
                _hairColorSet -= value;
            }
        }

        public event EventHandler<ColorEventArgs> EyeColorSet
        {
            add
            {
                value(null, new ColorEventArgs(_eyeColor.ToUnityColor(), TwoToneColorType.Color1));
                _eyeColorSet += value;
            }
            remove
            {
                _eyeColorSet -= value;
            }
        }

        public event EventHandler<ColorEventArgs> ShirtColorSet
        {
            add
            {
                value(null, new ColorEventArgs(_shirtColor.ToUnityColor(), TwoToneColorType.Color1));
                _shirtColorSet += value;
            }
            remove
            {
                _shirtColorSet -= value;
            }
        }

        public event EventHandler<ColorEventArgs> ShirtColor2Set
        {
            add
            {
                // Replays with the Color2 tag, matching what SetAllProperties sends for the same
                // field.
                value(null, new ColorEventArgs(_shirtColor2.ToUnityColor(), TwoToneColorType.Color2));
                _shirtColor2Set += value;
            }
            remove
            {
                _shirtColor2Set -= value;
            }
        }
        
        public event EventHandler<IDEventArgs> ShirtPatternSet
        {
            add
            {
                // Pattern and id accessors replay the cached int, such as 13 or 1 right after the
                // defaults are applied.
                value(null, new IDEventArgs(_shirtPattern));
                _shirtPatternSet += value;
            }
            remove
            {
                _shirtPatternSet -= value;
            }
        }

        public event EventHandler<ColorEventArgs> PantsColorSet
        {
            add
            {
                value(null, new ColorEventArgs(_pantsColor.ToUnityColor(), TwoToneColorType.Color1));
                _pantsColorSet += value;
            }
            remove
            {
                _pantsColorSet -= value;
            }
        }

        public event EventHandler<ColorEventArgs> PantsColor2Set
        {
            add
            {
                value(null, new ColorEventArgs(_pantsColor2.ToUnityColor(), TwoToneColorType.Color2));
                _pantsColor2Set += value;
            }
            remove
            {
                _pantsColor2Set -= value;
            }
        }
        
        public event EventHandler<IDEventArgs> PantsPatternSet
        {
            add
            {
                value(null, new IDEventArgs(_pantsPattern));
                _pantsPatternSet += value;
            }
            remove
            {
                _pantsPatternSet -= value;
            }
        }

        public event EventHandler<FloatEventArgs> BodyThicknessSet
        {
            add
            {
                // Float accessors replay the cached thickness value, for example 0.5 for the
                // default body thickness.
                value(null, new FloatEventArgs(_bodyThickness));
                _bodyThicknessSet += value;
            }
            remove
            {
                _bodyThicknessSet -= value;
            }
        }

        public event EventHandler<IDEventArgs> ShirtTypeSet
        {
            add
            {
                // The enum is replayed as its int value, the same form SetAllProperties sends.
                value(null, new IDEventArgs((int)_shirtType));
                _shirtTypeSet += value;
            }
            remove
            {
                _shirtTypeSet -= value;
            }
        }

        public event EventHandler<IDEventArgs> PantsTypeSet
        {
            add
            {
                value(null, new IDEventArgs((int)_pantsType));
                _pantsTypeSet += value;
            }
            remove
            {
                _pantsTypeSet -= value;
            }
        }

        public event EventHandler<IDEventArgs> HairSet
        {
            add
            {
                value(null, new IDEventArgs(_hair));
                _hairSet += value;
            }
            remove
            {
                _hairSet -= value;
            }
        }

        public event EventHandler<IDEventArgs> GlassesSet
        {
            add
            {
                value(null, new IDEventArgs(_glasses));
                _glassesSet += value;
            }
            remove
            {
                _glassesSet -= value;
            }
        }

        public event EventHandler<IDEventArgs> LogoSet
        {
            add
            {
                value(null, new IDEventArgs(_logo));
                _logoSet += value;
            }
            remove
            {
                _logoSet -= value;
            }
        }

        public event EventHandler<ColorEventArgs> ShoeColorSet
        {
            add
            {
                value(null, new ColorEventArgs(_shoeColor.ToUnityColor(), TwoToneColorType.Color1));
                _shoeColorSet += value;
            }
            remove
            {
                _shoeColorSet -= value;
            }
        }

        public event EventHandler<ColorEventArgs> HatColorSet
        {
            add
            {
                value(null, new ColorEventArgs(_hatColor.ToUnityColor(), TwoToneColorType.Color1));
                _hatColorSet += value;
            }
            remove
            {
                _hatColorSet -= value;
            }
        }

        public event EventHandler<ColorEventArgs> HatColor2Set
        {
            add
            {
                value(null, new ColorEventArgs(_hatColor2.ToUnityColor(), TwoToneColorType.Color2));
                _hatColor2Set += value;
            }
            remove
            {
                _hatColor2Set -= value;
            }
        }

        public event EventHandler<FloatEventArgs> PantsThicknessSet
        {
            add
            {
                value(null, new FloatEventArgs(_pantsThickness));
                _pantsThicknessSet += value;
            }
            remove
            {
                _pantsThicknessSet -= value;
            }
        }


        //Avatar Data
        public AvatarDataSerializable CurrentAvatarData { get; private set; }

        /// <summary>
        /// Returns the shared _defaults instance itself, not a copy. Changes made through it alter
        /// what SetAvatar(null) and the stale-data path copy later.
        /// </summary>
        public AvatarDataSerializable DefaultAvatarData
        {
            get { return _defaults; }
        }

        public Color SkinColor
        {
            get { return _skinColor; }
            set
            {
                // Color setters have no equality guard, so assigning the current color still
                // raises the event and runs SetAvatar.
                CurrentAvatarData.SkinColor = value;
                _skinColorSet.RaiseEvent(null, new ColorEventArgs(value.ToUnityColor(), TwoToneColorType.Color1));
                // Only this call updates _skinColor, by way of SetAllProperties comparing the copy
                // against the old field. The getter returns the new color only after it returns.
                SetAvatar(CurrentAvatarData);
            }
        }

        public Color HairColor
        {
            get { return _hairColor; }
            set
            {
                CurrentAvatarData.HairColor = value;
                _hairColorSet.RaiseEvent(null, new ColorEventArgs(value.ToUnityColor(), TwoToneColorType.Color1));
                SetAvatar(CurrentAvatarData);
            }
        }

        public Color EyeColor
        {
            get { return _eyeColor; }
            set
            {
                CurrentAvatarData.EyeColor = value;
                _eyeColorSet.RaiseEvent(null, new ColorEventArgs(value.ToUnityColor(), TwoToneColorType.Color1));
                SetAvatar(CurrentAvatarData);
            }
        }

        public Color ShirtColor
        {
            get { return _shirtColor; }
            set
            {
                CurrentAvatarData.ShirtColor = value;
                _shirtColorSet.RaiseEvent(null, new ColorEventArgs(value.ToUnityColor(), TwoToneColorType.Color1));
                SetAvatar(CurrentAvatarData);
            }
        }

        public Color ShirtColor2
        {
            get { return _shirtColor2; }
            set
            {
                CurrentAvatarData.ShirtColor2 = value;
                _shirtColor2Set.RaiseEvent(null, new ColorEventArgs(value.ToUnityColor(), TwoToneColorType.Color2));
                SetAvatar(CurrentAvatarData);
            }
        }

        public Color PantsColor
        {
            get { return _pantsColor; }
            set
            {
                CurrentAvatarData.PantsColor = value;
                _pantsColorSet.RaiseEvent(null, new ColorEventArgs(value.ToUnityColor(), TwoToneColorType.Color1));
                SetAvatar(CurrentAvatarData);
            }
        }

        public Color PantsColor2
        {
            get { return _pantsColor2; }
            set
            {
                CurrentAvatarData.PantsColor2 = value;
                _pantsColor2Set.RaiseEvent(null, new ColorEventArgs(value.ToUnityColor(), TwoToneColorType.Color2));
                SetAvatar(CurrentAvatarData);
            }
        }

        /// <summary>
        /// Thickness setters return early when the value is approximately equal. For example,
        /// setting 0.5 while the field holds 0.5 raises nothing and skips SetAvatar.
        /// </summary>
        public float BodyThickness
        {
            get { return _bodyThickness; }
            set
            {
                // Compares against the cached field, not CurrentAvatarData; the two agree once
                // each setter's SetAvatar call has finished.
                if (_bodyThickness.ApproximatelyEqual(value))
                    return;

                CurrentAvatarData.BodyThickness = value;
                _bodyThicknessSet.RaiseEvent(null, new FloatEventArgs(value));
                SetAvatar(CurrentAvatarData);
            }
        }

        public ShirtType ShirtType
        {
            get { return _shirtType; }
            set
            {
                // Equals on the enum value returns early when the type is unchanged, so no event
                // and no SetAvatar pass happen.
                if (_shirtType.Equals(value))
                    return;

                // Stored as an int because the serializable shape keeps ShirtType numerically.
                CurrentAvatarData.ShirtType = (int)value;
                _shirtTypeSet.RaiseEvent(null, new IDEventArgs((int)value));
                SetAvatar(CurrentAvatarData);
            }
        }

        public int ShirtPattern
        {
            get { return _shirtPattern; }
            set
            {
                // Int setters such as this one, Hair, Glasses and Logo skip all work when the
                // value is already cached.
                if (_shirtPattern == value)
                    return;

                CurrentAvatarData.ShirtPattern = value;
                _shirtPatternSet.RaiseEvent(null, new IDEventArgs(value));
                SetAvatar(CurrentAvatarData);
            }
        }

        public PantsType PantsType
        {
            get { return _pantsType; }
            set
            {
                if (_pantsType.Equals(value))
                    return;

                // The enum value is written to CurrentAvatarData as its int form, in step with the
                // cast SetAllProperties applies when reading it back.
                CurrentAvatarData.PantsType = (int)value;
                _pantsTypeSet.RaiseEvent(null, new IDEventArgs((int)value));
                SetAvatar(CurrentAvatarData);
            }
        }

        public int PantsPattern
        {
            get { return _pantsPattern; }
            set
            {
                if (_pantsPattern == value)
                    return;

                CurrentAvatarData.PantsPattern = value;
                _pantsPatternSet.RaiseEvent(null, new IDEventArgs(value));
                SetAvatar(CurrentAvatarData);
            }
        }

        public int Hair
        {
            get { return _hair; }
            set
            {
                if (_hair == value)
                    return;

                CurrentAvatarData.Hair = value;
                _hairSet.RaiseEvent(null, new IDEventArgs(value));
                SetAvatar(CurrentAvatarData);
            }
        }

        public int Glasses
        {
            get { return _glasses; }
            set
            {
                if (_glasses == value)
                    return;

                CurrentAvatarData.Glasses = value;
                _glassesSet.RaiseEvent(null, new IDEventArgs(value));
                SetAvatar(CurrentAvatarData);
            }
        }

        public int Logo
        {
            get { return _logo; }
            set
            {
                if (_logo == value)
                    return;

                CurrentAvatarData.Logo = value;
                _logoSet.RaiseEvent(null, new IDEventArgs(value));
                SetAvatar(CurrentAvatarData);
            }
        }

        /// <summary>
        /// Shoe and hat colors, like the other colors, are written, raised and reapplied without
        /// checking whether they actually changed.
        /// </summary>
        public Color ShoeColor
        {
            get { return _shoeColor; }
            set
            {
                CurrentAvatarData.ShoeColor = value;
                _shoeColorSet.RaiseEvent(null, new ColorEventArgs(value.ToUnityColor(), TwoToneColorType.Color1));
                SetAvatar(CurrentAvatarData);
            }
        }

        public Color HatColor
        {
            get { return _hatColor; }
            set
            {
                CurrentAvatarData.HatColor = value;
                _hatColorSet.RaiseEvent(null, new ColorEventArgs(value.ToUnityColor(), TwoToneColorType.Color1));
                SetAvatar(CurrentAvatarData);
            }
        }

        public Color HatColor2
        {
            get { return _hatColor2; }
            set
            {
                // HatColor2 is raised with the Color2 tag so two-tone hat handlers paint the
                // second slot.
                CurrentAvatarData.HatColor2 = value;
                _hatColor2Set.RaiseEvent(null, new ColorEventArgs(value.ToUnityColor(), TwoToneColorType.Color2));
                SetAvatar(CurrentAvatarData);
            }
        }

        public float PantsThickness
        {
            get { return _pantsThickness; }
            set
            {
                if (_pantsThickness.ApproximatelyEqual(value))
                    return;

                // The new value reaches the cached field only through the SetAvatar call below.
                CurrentAvatarData.PantsThickness = value;
                _pantsThicknessSet.RaiseEvent(null, new FloatEventArgs(value));
                SetAvatar(CurrentAvatarData);
            }
        }

        /// <summary>
        /// Public entry for applying a whole avatar at once. Null selects a new copy of the
        /// defaults. Any other object becomes CurrentAvatarData itself, so later setter edits
        /// change the caller's object as well.
        /// </summary>
        public void SetAvatar(AvatarDataSerializable data)
        {
            //If we didnt get a value, then use the defaults
            CurrentAvatarData = data ?? new AvatarDataSerializable(_defaults);

            // SetAllProperties gets a new AvatarDataSerializable built from CurrentAvatarData
            // rather than the object itself. After the comparison, the backing fields match
            // CurrentAvatarData field by field, and the general change event has fired once.
            SetAllProperties(new AvatarDataSerializable(CurrentAvatarData));
        }
    }
}
