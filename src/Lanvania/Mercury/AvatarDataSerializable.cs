/*
 * Holds an avatar's colours, thicknesses and numbered choices in plain settable properties, with a
 * copy constructor and value equality. All comparison lives in the == operator; !=, Equals and
 * GetHashCode are built on it or on the same fields. A new property therefore has to be added to
 * the copy constructor and to the operator to take part in copying and equality.
 */
using QuaviTix;
using Lanvania.Mercury.Utility;

namespace Lanvania.Mercury
{
    /// <summary>
    /// The avatar's look as it is saved in student data. Types are stored as their enum numbers.
    /// Two instances are equal when every value matches, the thicknesses within rounding.
    /// </summary>
    public class AvatarDataSerializable
    {
        public AvatarDataSerializable()
        {
        }

        /// <summary>
        /// A copy of every value of the other instance.
        /// </summary>
        public AvatarDataSerializable(AvatarDataSerializable other)
        {
            // other must not be null, because reading its properties would throw a
            // NullReferenceException.
            SkinColor = other.SkinColor;
            HairColor = other.HairColor;
            EyeColor = other.EyeColor;
            ShirtColor = other.ShirtColor;
            ShirtColor2 = other.ShirtColor2;
            PantsColor = other.PantsColor;
            PantsColor2 = other.PantsColor2;
            BodyThickness = other.BodyThickness;
            ShirtType = other.ShirtType;
            ShirtPattern = other.ShirtPattern;
            PantsType = other.PantsType;
            PantsPattern = other.PantsPattern;
            Hair = other.Hair;
            Glasses = other.Glasses;
            Logo = other.Logo;
            ShoeColor = other.ShoeColor;
            HatColor = other.HatColor;
            HatColor2 = other.HatColor2;
            PantsThickness = other.PantsThickness;
        }

        public Color SkinColor { get; set; }
        public Color HairColor { get; set; }
        public Color EyeColor { get; set; }
        public Color ShirtColor { get; set; }
        public Color ShirtColor2 { get; set; }
        public Color PantsColor { get; set; }
        public Color PantsColor2 { get; set; }
        public float BodyThickness { get; set; }
        public int ShirtType { get; set; }
        public int ShirtPattern { get; set; }
        public int PantsType { get; set; }
        public int PantsPattern { get; set; }
        public int Hair { get; set; }
        public int Glasses { get; set; }
        public int Logo { get; set; }
        public Color ShoeColor { get; set; }
        public Color HatColor { get; set; }
        public Color HatColor2 { get; set; }
        public float PantsThickness { get; set; }

        public static bool operator ==(AvatarDataSerializable a, AvatarDataSerializable b)
        {
            // ReferenceEquals is used so this operator is not called again, which would recurse.
            // It also makes two nulls equal.
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;

            return a.SkinColor == b.SkinColor && a.HairColor == b.HairColor && a.EyeColor == b.EyeColor &&
                   a.ShirtColor == b.ShirtColor && a.ShirtColor2 == b.ShirtColor2 &&
                   a.PantsColor == b.PantsColor && a.PantsColor2 == b.PantsColor2 &&
                   a.BodyThickness.ApproximatelyEqual(b.BodyThickness) &&
                   a.ShirtType == b.ShirtType && a.ShirtPattern == b.ShirtPattern &&
                   a.PantsType == b.PantsType && a.PantsPattern == b.PantsPattern &&
                   a.Hair == b.Hair && a.Glasses == b.Glasses && a.Logo == b.Logo &&
                   a.ShoeColor == b.ShoeColor && a.HatColor == b.HatColor && a.HatColor2 == b.HatColor2 &&
                   a.PantsThickness.ApproximatelyEqual(b.PantsThickness);
        }

        public static bool operator !=(AvatarDataSerializable a, AvatarDataSerializable b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // as gives null for any other type, and a non-null instance never equals null, so
            // objects of other types compare false.
            return this == obj as AvatarDataSerializable;
        }

        public override int GetHashCode()
        {
            // Uses only the int choices, so equal instances hash alike even when their thicknesses
            // differ within rounding. ShirtType 1 and PantsType 2 give 1 ^ 32 = 33.
            return ShirtType ^ (PantsType << 4) ^ (Hair << 8) ^ (Glasses << 12) ^ (Logo << 16);
        }
    }
}
