/*
 * Turns a MovingClickableObjectPOCO into the non-nullable IMovingClickableObjectSeed form. Names,
 * offsets and sizes are copied as they are, and each nullable flag is resolved to a fixed default.
 * Without a POCO every property keeps its type default, so all flags are false and all names are
 * null.
 */
using Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent;
using QuaviTix;
using ValneRex.Components.MovingClickableObjectsComponent;

namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent
{
   public class MovingClickableObjectSeed : IMovingClickableObjectSeed
   {
      public MovingClickableObjectSeed (MovingClickableObjectPOCO poco = null)
      {
         // A null POCO leaves the seed empty, so unlike the POCO path every visible flag and
         // IsForegroundText end up false.
         if (poco== null)
         {
            return;
         }
         HitBoxOffset = poco.HitBoxOffset;
         HitBoxWidth = poco.HitBoxWidth;
         HitBoxHeight = poco.HitBoxHeight;
         // Enabled and grayed flags default to false: null and false both give false, and only an
         // explicit true gives true.
         HitBoxEnabled = poco.HitBoxEnabled.HasValue && poco.HitBoxEnabled.Value;

         BackgroundGraphicName = poco.BackgroundGraphicName;
         BackgroundGraphicOffset = poco.BackgroundGraphicOffset;
         // Visible flags default to true: null gives true, and only an explicit false hides the
         // part.
         BackgroundGraphicVisible = (!poco.BackgroundGraphicVisible.HasValue || poco.BackgroundGraphicVisible.Value);
         BackgroundGraphicGrayed = poco.BackgroundGraphicGrayed.HasValue && poco.BackgroundGraphicGrayed.Value;

         AnimationName = poco.AnimationName;
         AnimationOffset = poco.AnimationOffset;
         AnimationVisible = (!poco.AnimationVisible.HasValue || poco.AnimationVisible.Value);
         AnimationGrayed = poco.AnimationGrayed.HasValue && poco.AnimationGrayed.Value;

         // Name and offset are copied with no default; a null name stays null.
         AttachedSpriteName = poco.AttachedSpriteName;
         AttachedSpriteOffset = poco.AttachedSpriteOffset;

         // Same default as the visible flags: an unset IsForegroundText gives true.
         IsForegroundText = poco.IsForegroundText.HasValue ? poco.IsForegroundText.Value : true;
         ForegroundName = poco.ForegroundName;
         ForegroundSpriteOffset = poco.ForegroundSpriteOffset;
         ForegroundSpriteVisible = (!poco.ForegroundSpriteVisible.HasValue || poco.ForegroundSpriteVisible.Value);
         ForegroundSpriteGrayed = poco.ForegroundSpriteGrayed.HasValue && poco.ForegroundSpriteGrayed.Value;
         ForegroundHighlightSpriteSuffix = poco.ForegroundHighlightSpriteSuffix;
      }
      #region IMovingClickableObjectSeed Implementation
      public bool HitBoxEnabled { get; set; }

      public Point HitBoxOffset { get; set; }
      public int HitBoxWidth { get; set; }
      public int HitBoxHeight { get; set; }

      public string BackgroundGraphicName { get; set; }
      public Point BackgroundGraphicOffset { get; set; }
      public bool BackgroundGraphicVisible { get; set; }
      public bool BackgroundGraphicGrayed { get; set; }

      public string AnimationName { get; set; }
      public Point AnimationOffset { get; set; }
      public bool AnimationVisible { get; set; }
      public bool AnimationGrayed { get; set; }

      public bool IsForegroundText { get; set; }
      public string ForegroundName { get; set; }
      public Point ForegroundSpriteOffset { get; set; }
      public bool ForegroundSpriteVisible { get; set; }
      public bool ForegroundSpriteGrayed { get; set; }
      public string ForegroundHighlightSpriteSuffix { get; set; }

      public string AttachedSpriteName { get; set; }
      public Point AttachedSpriteOffset { get; set; }

      #endregion
   }
}
