using System;

/// <summary>
/// The Delorean map: its activities can be looked up by id and locked by their prerequisites.
/// </summary>
public interface IMapInfo
{
    MapActivity FindActivity(Guid id);

    void CalculatePrereqs();
}
