/*
 * Builds store buttons for track items, adding to each button object set up by base.BuildButton a
 * MazelCoasterStoreButton initialized with its item.
 */
namespace Lanvania.Mercury
{
    public class MazelCoasterTrackItemButtonFactory : ItemButtonFactory
    {
        protected override void BuildButtons()
        {
            for (int i = 0; i < items.Count; i++)
            {
                BuildButton(items[i]);
            }
        }

        protected override void BuildButton(ItemData item)
        {
            base.BuildButton(item);

            MazelCoasterStoreButton newBtn = _instantiator.AddComponent<MazelCoasterStoreButton>(button);
            newBtn.InitializeButton(item);
        }
    }
}
