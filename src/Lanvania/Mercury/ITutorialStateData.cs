/*
 * Holds completion flags for four bananapult tutorial steps, with calls to clear, debug and save
 * changes.
 */
namespace Lanvania.Mercury
{
    public interface ITutorialStateData
    {
        bool BananapultTutorialStoreFinished { get; set; }
        bool BananapultTutorialBuyBananasFinished { get; set; }
        bool BananapultTutorialPlacementFinished { get; set; }
        bool BananapultTutorialFiringFinished { get; set; }

        void Clear();
        void Debug();
        void SaveChanges();
    }
}
