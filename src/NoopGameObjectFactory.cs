/*
 * Game object factory whose Create and FindOrCreate always return null and create nothing.
 */
using ValneRex.Primitives;
using Uniject;

public class NoopGameObjectFactory : IGameObjectFactory
{
	public NoopGameObjectFactory()
	{
		
	}
	public GameObjectBase Create(bool guiEnabled = false)
	{
		return null;
	}

	public GameObjectBase FindOrCreate(string gameObjectName, bool guiEnabled = false)
	{
		return null;
	}
}
