/*
 * Holds the module's inspector-assigned holder lists and the test stream overrides, and produces
 * the effective video stream data by laying test streams over the server data. InitFromHolders
 * fills a data list from the assigned holders or, when none are assigned, from DataHolderUtil.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using PrinoNo.AssFramework.Core.Modules;
using PrinoNo.CoreLib.Patterns.DataHolder;
using SelviVio.App.Modules.World.Model.Data;
using SelviVio.App.Modules.World.Model.DataHolders;

namespace SelviVio.App.Modules.World
{
    public partial class WorldModule : BaseMonoModule<WorldModule>
    {
        [SerializeField] public List<SpecialObjectHolder> _specialObjectHolders = new List<SpecialObjectHolder>();
        [SerializeField] public List<WorldPartHolder> _worldPartHolders = new List<WorldPartHolder>();
        [SerializeField] public List<WorldPartsGroupHolder> _worldPartsGroupHolders = new List<WorldPartsGroupHolder>();

        /// <summary>
        /// Null or empty means there are no overrides; VideoStreamsHandler resets it to null.
        /// </summary>
        private static List<VideoStreamData> _testVideoStreams;

        /// <summary>
        /// Without overrides, the stored server object itself is returned. Otherwise the server
        /// list is copied, and each test stream either replaces the entry with its VideoId or is
        /// appended: source [1, 2] with tests [2', 4] gives [1, 2', 4].
        /// </summary>
        public static VideoStreamsData VideoStreams
        {
            get
            {
                if (_testVideoStreams is null || _testVideoStreams.Count is 0)
                {
                    return SourceVideoStreamData;
                }

                var result = new List<VideoStreamData>(SourceVideoStreamData.VideoStreams);
                var builder = new StringBuilder();

                foreach (var stream in _testVideoStreams)
                {
                    var indexSource = result.FindIndex(s => s.VideoId == stream.VideoId);

                    if (indexSource is -1)
                    {
                        result.Add(stream);
                    }
                    else
                    {
                        result[indexSource] = stream;
                    }

                    builder.Append($"{stream.VideoId}; ");
                }

                return new VideoStreamsData { VideoStreams = result };
            }
        }

        /// <summary>
        /// Appends to data without clearing it.
        /// </summary>
        private static void InitFromHolders<T>(IReadOnlyCollection<DataHolder<T>> holders, List<T> data) where T : new()
        {
            if (holders.Count > 0)
            {
                data.AddRange(DataHolderUtil.GetAllFrom(holders));
            }
            else
            {
                data.AddRange(DataHolderUtil.GetAll<T>(true));
            }
        }
    }
}
