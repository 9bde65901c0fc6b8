/*
 * Checks the core library's helpers: dictionary and list lookups, tab-separated parsing, file
 * search by extension, alphanumeric sorting, time formatting, bit masks, coroutine scheduling on a
 * component, and pending success/fail callbacks. xUnit builds a new instance for every test, so
 * the constructor empties World before each one. Only the coroutine test adds a component, and it
 * drives that component frame by frame through Host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PrinoNo.CoreLib.Data;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Utils.UnityBased;
using UnityEngine;
using Xunit;

namespace SelviVio.Tests.CoreLib
{
    public class UtilsTests
    {
        /// <summary>
        /// Runs before every test, so objects added by one test are cleared before the next starts.
        /// </summary>
        public UtilsTests() => World.Clear();

        [Fact]
        public void CollectionsLookUpByKeyFirstAndByDictionaryFirst()
        {
            var lists = new Dictionary<int, List<string>>();
            // Both call forms are expected to reach the same list: the first creates the list for
            // key 1 and the second finds it and appends, giving [a, b].
            lists.GetOrAddNew(1).Add("a");
            1.GetOrAddNew(lists).Add("b");
            Assert.Equal(new[] { "a", "b" }, lists[1]);

            IReadOnlyDictionary<string, int> counts = new Dictionary<string, int> { { "x", 3 } };
            Assert.Equal(3, counts.GetOrDefault("x"));
            // A missing key yields default(int), which is 0, instead of throwing.
            Assert.Equal(0, "y".GetOrDefault(counts));
            Assert.Null(new Dictionary<int, string>().GetOrNull(5));
            // Index 7 is past the end of a two-element array, and the expected result is the
            // default, 0.
            Assert.Equal(0, new[] { 1, 2 }.GetOrDefault(7));
            Assert.Equal(2, new List<int> { 1, 2 }.GetLast());
            // Values are grouped back to their keys: "b" maps from keys 2 and 3, in dictionary
            // order.
            Assert.Equal(new[] { 2, 3 }, CollectionsUtil.GetKeysByValue(new Dictionary<int, string> { { 1, "a" }, { 2, "b" }, { 3, "b" } })["b"]);
        }

        [Fact]
        public void TsvParsingSplitsRowsAndColumnsAndRestoresLineBreaks()
        {
            // The input has two rows. In the second row's English cell, the escaped \n and the
            // space after it are expected to become a real line break, giving "Hello\nworld".
            var rows = "id\ten\tuk\nhi\tHello\\n world\tПривіт".ParseTsv();
            Assert.Equal(2, rows.Count);
            Assert.Equal("Hello\nworld", rows[1][1]);
            Assert.Equal("a \\ n b", ParsingUtil.CreateTsvLine("a\nb", "c").Split('\t')[0]);
        }

        [Fact]
        public void PathsFindFilesByExtensionIgnoringCase()
        {
            var folder = Path.Combine(Path.GetTempPath(), "selvivio-paths-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            // The upper-case PNG and the txt file check that matching ignores case and still
            // filters by extension.
            File.WriteAllText(Path.Combine(folder, "b.PNG"), "");
            File.WriteAllText(Path.Combine(folder, "a.png"), "");
            File.WriteAllText(Path.Combine(folder, "c.txt"), "");

            var found = PathsUtil.GetFilesWithExtensions(folder, SearchOption.TopDirectoryOnly, true, ".png");
            // a.png is expected first even though b.PNG was written before it.
            Assert.Equal(new[] { "a.png", "b.PNG" }, found.ConvertAll(Path.GetFileName));
            // The folder still holds files when it is deleted, and it must be gone afterwards.
            PathsUtil.DeleteDirectoryIfExist(folder);
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void AlphanumericOrderComparesNumbersByValueAndTimeIsMinutesSeconds()
        {
            var names = new List<string> { "aka10", "aka2", "aka_a", "aka_002" };
            names.Sort(SortUtil.CompareAlphanumeric);
            // Digit runs compare by value, so aka2 comes before aka10, and both come before the
            // underscore names. Among those, aka_002 comes before aka_a.
            Assert.Equal(new[] { "aka2", "aka10", "aka_002", "aka_a" }, names);
            // Leading zeros don't count: 0011 and 011 are both eleven, so they compare equal.
            Assert.Equal(0, SortUtil.CompareAlphanumeric("0011", "011"));
            // 3700 seconds is 61 minutes 40 seconds, and the expected "01:40" leaves out the full
            // hour.
            Assert.Equal("01:40", StringUtil.GetTimeMmSs(3700));
            // Add then Contains, and Add, Remove then Contains, check that a bit goes in and comes
            // back out. Index 40 exercises a high bit.
            Assert.True(BitMaskUtil.Contains(BitMaskUtil.Add(0, 40), 40));
            Assert.False(BitMaskUtil.Contains(BitMaskUtil.Remove(BitMaskUtil.Add(0, 3), 3), 3));
        }

        /// <summary>
        /// An empty component that exists only to host the coroutines started below.
        /// </summary>
        private class Holder : MonoBehaviour
        {
        }

        [Fact]
        public void CoroutineHelpersRunAfterTheirFramesAndDelays()
        {
            var holder = World.Add<Holder>();
            var start = Time.time;
            var calls = new List<string>();
            holder.CallNextFrame(() => calls.Add("next"));
            holder.CallAfterFrames(() => calls.Add("third"), 3);
            CoroutinesUtil.CallAfter(0.5f, holder, () => calls.Add("half"));
            var stopped = holder.CallAfter(0.1f, () => calls.Add("stopped"));
            // Stopping through the ref clears the handle, so the 0.1 s call never runs.
            CoroutinesUtil.StopIfNotNull(ref stopped, holder);
            Assert.Null(stopped);

            // After one frame only the next-frame call has run; two more frames reach the
            // third-frame call.
            Host.Frame();
            Assert.Equal(new[] { "next" }, calls);
            Host.Frames(2);
            Assert.Equal(new[] { "next", "third" }, calls);
            // Frames are stepped, at most 30, until the 0.5 s call fires. The elapsed game time
            // must then fall between 0.5 and 0.55 s.
            Host.FramesUntil(() => calls.Count == 3, 30);
            Assert.InRange(Time.time - start, 0.5f, 0.55f);

            holder.CallAfter(0.1f, () => calls.Add("dropped"));
            // Deactivating the host's GameObject stops its coroutines in Unity, so the pending 0.1
            // s call is never logged.
            holder.gameObject.SetActive(false);
            Host.Frames(10);
            Assert.Equal(new[] { "next", "third", "half" }, calls);
        }

        [Fact]
        public void PendingCallbacksFailAtOnceWhenTheRequestIsNotSent()
        {
            var pending = new List<SuccessFailActions>();
            var log = new List<string>();
            pending.Add(new SuccessFailActions(() => log.Add("ok1"), () => log.Add("fail1")));
            var second = new SuccessFailActions(() => log.Add("ok2"), () => log.Add("fail2"));
            pending.Add(second);

            // false means the request was not sent. The second entry leaves the pending list and
            // the not-sent action runs at once, while its own fail action is expected not to run.
            false.HandleResult(pending, second, () => log.Add("not sent"));
            Assert.Single(pending);
            // The one remaining entry reports success, and the list is emptied.
            pending.DispatchSuccessAndClear();
            Assert.Equal(new[] { "not sent", "ok1" }, log);
            Assert.Empty(pending);
        }
    }
}
