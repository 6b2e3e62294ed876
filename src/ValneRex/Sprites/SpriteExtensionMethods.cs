namespace ValneRex.Sprites
{
    public static class SpriteExtensionMethods
    {
        /// <summary>
        /// Hides or shows the sprite and, with it, every sprite under it.
        /// </summary>
        public static void HideOrShowChildWithParent(this ISprite sprite, bool show)
        {
            sprite.Visible = show;
            foreach (var child in sprite.Children)
            {
                child.HideOrShowChildWithParent(show);
            }
        }
    }
}
