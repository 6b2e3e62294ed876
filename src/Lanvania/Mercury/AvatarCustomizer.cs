/*
 * Applies avatar editor picker selections to the shared avatar data and keeps a bounded undo
 * history of snapshots. The constructor subscribes one handler per injected picker. Each handler
 * writes its value into _avatarData, then calls UpdateHistory to record a snapshot, except while a
 * color or thickness control is still being dragged. Undo pops the newest snapshot and restores
 * the one before it. Random builds a whole avatar from random colors, random item-manager entries
 * and randomly chosen owned items, with defaults as fallback. Every history update raises
 * HistoryChanged so listeners can refresh, for example by reading HistoryCount.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Factory;
using UnityEngine;
using Uniject.Impl;
using Zenject;


namespace Lanvania.Mercury
{
    public class AvatarCustomizer : IAvatarCustomizer
    {
        /// <summary>
        /// With this cap, adding a twenty-first snapshot drops the oldest, so the history never
        /// holds more than 20 entries.
        /// </summary>
        private const int MAX_UNDO_HISTORY = 20;

        private readonly IAvatarData _avatarData;
        private readonly IRandomFactory _randomFactory;
        private IPurchaseManager _purchaseManager;

        /// <summary>
        /// Ordered oldest first; the last node is the snapshot matching the current avatar, and
        /// Undo restores the node before it.
        /// </summary>
        private readonly LinkedList<AvatarDataSerializable> _history = new LinkedList<AvatarDataSerializable>();

        private readonly IItemManager _shirtItemManager;
        private readonly IItemManager _pantsItemManager;

        private event Action _historyChanged;
        public event Action HistoryChanged
        {
            // The new handler is invoked immediately, even before any history change, so a
            // subscriber starts with the current state.
            add
            {
                value();
                _historyChanged += value;
            }
            remove
            {
                _historyChanged -= value;
            }
        }

        public int HistoryCount { get { return _history.Count; } }

        /// <summary>
        /// Pickers are told apart by their Inject ids and are not kept; only their Selected events
        /// are subscribed. Shirt and Pants appear twice because they name an item manager and a
        /// picker, which are different types.
        /// </summary>
        public AvatarCustomizer(IAvatarData avatarData, IRandomFactory randomFactory, IPurchaseManager purchaseManager, [Inject("Shirt")] IItemManager shirtItemManager,
                                [Inject("Pants")] IItemManager pantsItemManager, [Inject("SkinColor")] AvatarCustomizationPicker skinColorPicker,
                                [Inject("HairColor")] AvatarCustomizationPicker hairColorPicker, [Inject("EyeColor")] AvatarCustomizationPicker eyeColorPicker,
                                [Inject("ShirtColor")] AvatarCustomizationPicker shirtColorPicker, [Inject("ShirtColor2")] AvatarCustomizationPicker shirtColor2Picker,
                                [Inject("PantsColor")] AvatarCustomizationPicker pantsColorPicker, [Inject("PantsColor2")] AvatarCustomizationPicker pantsColor2Picker,
                                [Inject("ShirtPattern")] AvatarCustomizationPicker shirtPatternPicker, [Inject("PantsPattern")] AvatarCustomizationPicker pantsPatternPicker,
                                [Inject("BodyThickness")] AvatarCustomizationPicker bodyThicknessPicker, [Inject("Shirt")] AvatarCustomizationPicker shirtPicker,
                                [Inject("Pants")] AvatarCustomizationPicker pantsPicker, [Inject("Hair")] AvatarCustomizationPicker hairPicker,
                                [Inject("Glasses")] AvatarCustomizationPicker glassesPicker, [Inject("Logo")] AvatarCustomizationPicker logoPicker,
                                [Inject("ShoeColor")] AvatarCustomizationPicker shoeColorPicker, 
                                [Inject("HatColor")] AvatarCustomizationPicker hatColorPicker, [Inject("HatColor2")] AvatarCustomizationPicker hatColor2Picker,
                                [Inject("PantsThickness")] AvatarCustomizationPicker pantsThicknessPicker)
        {
            _avatarData = avatarData;
            _randomFactory = randomFactory;
            _purchaseManager = purchaseManager;
            _shirtItemManager = shirtItemManager;
            _pantsItemManager = pantsItemManager;
            skinColorPicker.Selected += SkinColorSelected;
            hairColorPicker.Selected += HairColorSelected;
            eyeColorPicker.Selected += EyeColorSelected;
            shirtColorPicker.Selected += ShirtColorSelected;
            shirtColor2Picker.Selected += ShirtColor2Selected;
            pantsColorPicker.Selected += PantsColorSelected;
            pantsColor2Picker.Selected += PantsColor2Selected;
            shirtPatternPicker.Selected += ShirtPatternSelected;
            pantsPatternPicker.Selected += PantsPatternSelected;
            bodyThicknessPicker.Selected += BodyThicknessSelected;
            shirtPicker.Selected += ShirtTypeSelected;
            pantsPicker.Selected += PantsTypeSelected;
            hairPicker.Selected += HairSelected;
            glassesPicker.Selected += GlassesSelected;
            logoPicker.Selected += LogoSelected;
            shoeColorPicker.Selected += ShoeColorSelected;
            hatColorPicker.Selected += HatColorSelected;
            hatColor2Picker.Selected += HatColor2Selected;
            pantsThicknessPicker.Selected += PantsThicknessSelected;
        }
        #region Events
        private void SkinColorSelected(object sender, EventArgs e)
        {
            // The cast assumes the skin color picker raises ColorEventArgs; any other args type
            // throws here.
            ColorEventArgs args = (ColorEventArgs) e;

            var color = args.Color.ToLanvaniaColor();
            _avatarData.SkinColor = color;

            // While dragging, the avatar updates live but no snapshot is taken; only the final
            // value on release enters the history, so one drag costs one undo step.
            if (!args.Dragging)
                UpdateHistory(HistoryFlags.Save);
        }
        private void HairColorSelected(object sender, EventArgs e)
        {
            ColorEventArgs args = (ColorEventArgs)e;

            var color = args.Color.ToLanvaniaColor();
            _avatarData.HairColor = color;

            if (!args.Dragging)
                UpdateHistory(HistoryFlags.Save);
        }
        private void EyeColorSelected(object sender, EventArgs e)
        {
            ColorEventArgs args = (ColorEventArgs)e;

            var color = args.Color.ToLanvaniaColor();
            _avatarData.EyeColor = color;

            if (!args.Dragging)
                UpdateHistory(HistoryFlags.Save);
        }
        private void ShirtColorSelected(object sender, EventArgs e)
        {
            ColorEventArgs args = (ColorEventArgs)e;

            var color = args.Color.ToLanvaniaColor();
            _avatarData.ShirtColor = color;

            if (!args.Dragging)
                UpdateHistory(HistoryFlags.Save);
        }
        private void ShirtColor2Selected(object sender, EventArgs e)
        {
            ColorEventArgs args = (ColorEventArgs)e;

            var color = args.Color.ToLanvaniaColor();
            _avatarData.ShirtColor2 = color;

            if (!args.Dragging)
                UpdateHistory(HistoryFlags.Save);
        }
        private void PantsColorSelected(object sender, EventArgs e)
        {
            ColorEventArgs args = (ColorEventArgs)e;

            var color = args.Color.ToLanvaniaColor();
            _avatarData.PantsColor = color;

            if (!args.Dragging)
                UpdateHistory(HistoryFlags.Save);
        }
        private void PantsColor2Selected(object sender, EventArgs e)
        {
            ColorEventArgs args = (ColorEventArgs)e;

            var color = args.Color.ToLanvaniaColor();
            _avatarData.PantsColor2 = color;

            if (!args.Dragging)
                UpdateHistory(HistoryFlags.Save);
        }
        private void ShirtPatternSelected(object sender, EventArgs e)
        {
            // Pattern, type, hair, glasses and logo pickers carry no drag state, so every
            // selection is recorded.
            int id = ((IDEventArgs)e).ID;

            _avatarData.ShirtPattern = id;
            UpdateHistory(HistoryFlags.Save);
        }
        private void PantsPatternSelected(object sender, EventArgs e)
        {
            int id = ((IDEventArgs)e).ID;

            _avatarData.PantsPattern = id;
            UpdateHistory(HistoryFlags.Save);
        }
        private void BodyThicknessSelected(object sender, EventArgs e)
        {
            FloatEventArgs args = (FloatEventArgs)e;
            // The value is cast to float before being stored in BodyThickness.
            float val = (float) args.Value;

            _avatarData.BodyThickness = val;

            if (!args.Dragging)
                UpdateHistory(HistoryFlags.Save);
        }
        private void ShirtTypeSelected(object sender, EventArgs e)
        {
            // The picker's integer ID is cast directly to ShirtType, so the picker's ids must
            // match the enum values.
            ShirtType type = (ShirtType)((IDEventArgs)e).ID;

            _avatarData.ShirtType = type;

            UpdateHistory(HistoryFlags.Save);
        }
        private void PantsTypeSelected(object sender, EventArgs e)
        {
            PantsType type = (PantsType)((IDEventArgs)e).ID;

            _avatarData.PantsType = type;

            UpdateHistory(HistoryFlags.Save);
        }
        private void HairSelected(object sender, EventArgs e)
        {
            var id = ((IDEventArgs)e).ID;

            _avatarData.Hair = id;

            UpdateHistory(HistoryFlags.Save);
        }
        private void GlassesSelected(object sender, EventArgs e)
        {
            var id = ((IDEventArgs)e).ID;

            _avatarData.Glasses = id;

            UpdateHistory(HistoryFlags.Save);
        }
        private void LogoSelected(object sender, EventArgs e)
        {
            int id = ((IDEventArgs)e).ID;

            _avatarData.Logo = id;

            UpdateHistory(HistoryFlags.Save);
        }

        private void ShoeColorSelected(object sender, EventArgs e)
        {
            ColorEventArgs args = (ColorEventArgs)e;
            var color = args.Color.ToLanvaniaColor();
            _avatarData.ShoeColor = color;

            if (!args.Dragging)
                UpdateHistory(HistoryFlags.Save);
        }

        private void HatColorSelected(object sender, EventArgs e)
        {
            ColorEventArgs args = (ColorEventArgs)e;
            var color = args.Color.ToLanvaniaColor();
            _avatarData.HatColor = color;

            if (!args.Dragging)
                UpdateHistory(HistoryFlags.Save);
        }

        private void HatColor2Selected(object sender, EventArgs e)
        {
            ColorEventArgs args = (ColorEventArgs)e;

            var color = args.Color.ToLanvaniaColor();
            _avatarData.HatColor2 = color;

            if (!args.Dragging)
                UpdateHistory(HistoryFlags.Save);
        }

        private void PantsThicknessSelected(object sender, EventArgs e)
        {
            FloatEventArgs args = (FloatEventArgs)e;
            float val = (float) args.Value;

            _avatarData.PantsThickness = val;

            if (!args.Dragging)
                UpdateHistory(HistoryFlags.Save);
        }
        #endregion

        private void UpdateHistory(HistoryFlags flag)
        {
            switch (flag)
            {
                case HistoryFlags.Save:
                    // A snapshot is added when the history is empty or when the last entry differs
                    // from the current data under !=, so repeating the same selection does not
                    // push a duplicate.
                    if (_history.Last != null && _history.Last.Value != _avatarData.CurrentAvatarData ||
                        _history.Last == null)
                    {
                        _history.AddLast(new AvatarDataSerializable(_avatarData.CurrentAvatarData));
                        // Example: with 20 entries, a new save makes 21 and RemoveFirst brings it
                        // back to 20, dropping the oldest undo step.
                        if(_history.Count > MAX_UNDO_HISTORY)
                            _history.RemoveFirst();
                    }
                    break;
                case HistoryFlags.Clear:
                    // Clear leaves exactly one entry, the current state, which becomes the floor
                    // Undo cannot go below.
                    _history.Clear();
                    _history.AddLast(new AvatarDataSerializable(_avatarData.CurrentAvatarData));
                    break;
                // Ignore changes nothing; it is used after Undo so the restored state is not
                // pushed back onto the history.
                case HistoryFlags.Ignore:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("flag");
            }

            
            // Raised after every flag, including Ignore, so listeners see the count change caused
            // by Undo.
            _historyChanged.RaiseAction();
        }

        public void ClearHistory()
        {
            UpdateHistory(HistoryFlags.Clear);
        }

        public void Undo()
        {
            // With one entry there is nothing earlier to return to, so Undo does nothing.
            if (_history.Count > 1)
            {
                // The last entry is the current state; removing it makes the previous snapshot the
                // last, and that one is applied.
                _history.RemoveLast();
                _avatarData.SetAvatar(new AvatarDataSerializable(_history.Last.Value));
                UpdateHistory(HistoryFlags.Ignore);
            }
        }

        #region Overall
        public void Reset()
        {
            // SetAvatar receives null here, and the state it produces is then recorded as a new
            // undo step.
            _avatarData.SetAvatar(null);

            UpdateHistory(HistoryFlags.Save);
        }

        public void Random()
        {
            
            // Each Colors.Random read is a separate evaluation, so the color fields are drawn
            // independently. Thickness values come from NextDouble. Shirt and pants types come
            // from the item managers. Patterns, hair, glasses and logo are chosen only from owned
            // items.
            var random = 
                new AvatarDataSerializable()
                {
                    SkinColor = QuaviTix.Colors.Random,
                    HairColor = QuaviTix.Colors.Random,
                    EyeColor = QuaviTix.Colors.Random,
                    ShirtColor = QuaviTix.Colors.Random,
                    ShirtColor2 = QuaviTix.Colors.Random,
                    ShirtPattern = GetRandomShirtPattern(),
                    PantsColor = QuaviTix.Colors.Random,
                    PantsColor2 = QuaviTix.Colors.Random,
                    PantsPattern = GetRandomPantsPattern(),
                    BodyThickness = (float)_randomFactory.NextDouble(),
                    ShirtType = _shirtItemManager.FetchRandomData().ID,
                    PantsType = _pantsItemManager.FetchRandomData().ID,
                    Hair = GetRandomHair(),
                    Glasses = GetRandomGlasses(),
                    Logo = GetRandomLogo(),
                    ShoeColor = QuaviTix.Colors.Random,
                    HatColor = QuaviTix.Colors.Random,
                    HatColor2 = QuaviTix.Colors.Random,
                    PantsThickness = (float)_randomFactory.NextDouble()
                };

            // The whole random avatar is applied in one call, then saved as a single undo step.
            _avatarData.SetAvatar(random);

            UpdateHistory(HistoryFlags.Save);
        }

        int GetRandomShirtPattern()
        {

         // Shirt and pants patterns draw separately from the same Pattern purchase list, so both
         // may end up with the same pattern.
         int shirtPatternPurchase =
                                                _purchaseManager.GetRandomPurchase(
                                                    AvatarCustomizationItemType.Pattern.ToString());
            // -1 means no owned pattern was returned, so the default avatar's shirt pattern is
            // used instead.
            if (shirtPatternPurchase == -1)
                shirtPatternPurchase = _avatarData.DefaultAvatarData.ShirtPattern;

            return shirtPatternPurchase;
        }

        int GetRandomPantsPattern()
        {
            int pantsPatternPurchase =
                                                _purchaseManager.GetRandomPurchase(
                                                    AvatarCustomizationItemType.Pattern.ToString());
            // Falls back to the default avatar's pants pattern, not the shirt pattern, when no
            // owned pattern is returned.
            if (pantsPatternPurchase == -1)
                   pantsPatternPurchase = _avatarData.DefaultAvatarData.PantsPattern;

            return pantsPatternPurchase;
        }
       int GetRandomHair()
        {
            // Only owned hair ids are chosen, so Random never selects hair the student has not
            // bought.
            int hairPurchase = _purchaseManager.GetRandomPurchase(AvatarCustomizationItemType.Hair.ToString());
            if (hairPurchase == -1)
                hairPurchase = _avatarData.DefaultAvatarData.Hair;

            return hairPurchase;

        }
        int GetRandomGlasses()
        {
            int glassesPurchase = _purchaseManager.GetRandomPurchase(AvatarCustomizationItemType.Glasses.ToString());
            {
                // Without an owned pair of glasses, the default avatar's glasses are used.
                if (glassesPurchase == -1)
                    glassesPurchase = _avatarData.DefaultAvatarData.Glasses;

                return glassesPurchase;
            }
        }
        int GetRandomLogo()
        {
            int logoPurchase = _purchaseManager.GetRandomPurchase(AvatarCustomizationItemType.Logo.ToString());
            {
                // Without an owned logo, the default avatar's logo is used.
                if (logoPurchase == -1)
                    logoPurchase = _avatarData.DefaultAvatarData.Logo;

                return logoPurchase;
            }
        }

        
        #endregion

        
      
    }
}
