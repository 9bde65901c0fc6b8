/*
 * Keeps one stored record per integer id together with the last version accepted for it.
 * UpdateIfNewerVersion replaces a record only when the id has no record, has no recorded version,
 * or the incoming version is higher. GetOrInit creates a record without recording a version, so
 * any later update for that id replaces it. ResetData empties both maps together.
 */
using System;
using System.Collections.Generic;
using SelviVio.Libs.SerializationLib.Model.Data;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Libs.SerializationLib.Model.Data.Stored
{
  public class StoredDataContainer<T> where T : StoredSerializedData
  {
    private readonly Dictionary<int, T> _dataById = new Dictionary<int, T>();

    private readonly Dictionary<int, int> _lastHandledVersionById = new Dictionary<int, int>();
    
    public TData GetOrInit<TData>(int dataId) where TData : T, new()
    {
      if (!_dataById.ContainsKey(dataId))
      {
        _dataById[dataId] = new TData {DataId = dataId};
      }

      // If the id already holds a different subtype of T, the as cast returns null.
      return _dataById[dataId] as TData;
    }
    
    public T GetOrNull(int dataId)
    {
      return CollectionsUtil.GetOrNull(dataId, _dataById);
    }

    public bool HasData(int dataId)
    {
      return _dataById.ContainsKey(dataId);
    }

    public bool UpdateIfNewerVersion(T data)
    {
      if (data != null)
      {
        var id = data.DataId;
        
        // Equal versions are rejected: with version 3 recorded, an incoming 3 returns false and 4
        // replaces the record.
        if (!_dataById.ContainsKey(id) || !_lastHandledVersionById.ContainsKey(id) || _lastHandledVersionById[id] < data.Version)
        {
          _dataById[id] = data;
          _lastHandledVersionById[id] = data.Version;
          
          return true;
        }
      }

      return false;
    }
    
    public void ResetData()
    {
      _lastHandledVersionById.Clear();
      _dataById.Clear();
    }
  }
}
