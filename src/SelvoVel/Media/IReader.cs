/*
 * Walks archive entries: advance with MoveToNextEntry, read EntryFilePath, then WriteEntry for the
 * current one.
 */
namespace SelvoVel.Media
{
	public interface IReader
	{
		bool MoveToNextEntry();

		string EntryFilePath { get; }

		void WriteEntry();
	}
}
