/*
 * Supplies a client id and secret as strings for cloud access.
 */
namespace Lanvania.Framework
{
	public interface ICloudClientIdProvider
	{
		string Id { get; }

		string Secret { get; }
	}
}
