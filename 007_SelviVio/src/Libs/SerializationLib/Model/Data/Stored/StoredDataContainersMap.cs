/*
 * Per-owner lookup of StoredDataContainer instances keyed by an int owner. Writes go through
 * GetOrAddNew; reads use TryGetValue and return null or false for an owner with no entry.
 */
using System.Collections.Generic;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Libs.SerializationLib.Model.Data.Stored
{
  /// <summary>
  /// One StoredDataContainer per owner (a user or an activity id).
  /// </summary>
  public class StoredDataContainersMap<T> where T : StoredSerializedData
  {
    private readonly Dictionary<int, StoredDataContainer<T>> _containerByOwner = new Dictionary<int, StoredDataContainer<T>>();

    public TData GetOrInit<TData>(int owner, int dataId) where TData : T, new()
    {
      return _containerByOwner.GetOrAddNew(owner).GetOrInit<TData>(dataId);
    }

    public T GetOrNull(int owner, int dataId)
    {
      // Reads add no entry for an unknown owner, unlike GetOrInit and UpdateIfNewerVersion.
      return _containerByOwner.TryGetValue(owner, out var container) ? container.GetOrNull(dataId) : null;
    }

    public bool HasData(int owner, int dataId)
    {
      return _containerByOwner.TryGetValue(owner, out var container) && container.HasData(dataId);
    }

    public bool UpdateIfNewerVersion(int owner, T data)
    {
      return _containerByOwner.GetOrAddNew(owner).UpdateIfNewerVersion(data);
    }

    public void ResetData()
    {
      _containerByOwner.Clear();
    }

    public void ResetDataFor(int owner)
    {
      // Drops that owner's whole container; an owner with no entry is ignored.
      _containerByOwner.Remove(owner);
    }
  }
}
