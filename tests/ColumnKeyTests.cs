/*
 * Tests KeyedObservableCollection and KeyedAggregateCollection as column settings use them. The
 * tests cover lookups by a key compared without regard to case, and reindexing when an item's key
 * changes through its listeners. They also cover refusal of duplicate, reserved and null entries,
 * and falling back on a position when a string key matches nothing. Each test starts from a
 * collection holding Name at index 0 and Duration at index 1.
 */
using System;
using System.Collections.Generic;
using Infragistics;
using Infragistics.Collections;
using Xunit;

namespace XamGantt.Tests
{
	// U6 Columns
	public class ColumnKeyTests
	{
		// column settings that notify their listeners when the key changes (the real settings class needs WPF)
		private class Settings : ISupportPropertyChangeNotifications
		{
			/// <summary>
			/// Setting ColumnKey notifies every added listener; the reindexing tests depend on the
			/// collection having added itself as one.
			/// </summary>
			private readonly List<ITypedPropertyChangeListener<object, string>> _listeners = new List<ITypedPropertyChangeListener<object, string>>();
			private string _key;
			public Settings(string key) { _key = key; }
			public string ColumnKey { get { return _key; } set { _key = value; _listeners.ForEach(l => l.OnPropertyValueChanged(this, "ColumnKey", null)); } }
			public void AddListener(ITypedPropertyChangeListener<object, string> listener, bool weak) { _listeners.Add(listener); }
			public void RemoveListener(ITypedPropertyChangeListener<object, string> listener) { _listeners.Remove(listener); }
		}

		// built as XamGantt builds ColumnSettings (the comparer is Project.KeyCollectionComparer's; Project needs WPF)
		private static KeyedObservableCollection<Settings, string> Create(params string[] disallowed)
		{
			// With no reserved keys the collection gets null rather than an empty array; the
			// case-insensitive comparer is why "DURATION" finds Duration.
			return new KeyedObservableCollection<Settings, string>("ColumnKey", s => s.ColumnKey, disallowed.Length > 0 ? disallowed : null, StringComparer.InvariantCultureIgnoreCase);
		}

		private readonly Settings _name = new Settings("Name"), _duration = new Settings("Duration");
		private readonly KeyedObservableCollection<Settings, string> _settings = Create();

		public ColumnKeyTests() { _settings.Add(_name); _settings.Add(_duration); }

		[Fact]
		public void SettingsAreFoundByTheirColumnKeyIgnoringCase()
		{
			Assert.Same(_duration, _settings["DURATION"]);
			Assert.Equal(0, _settings.IndexOfKey("name"));
			// IndexOfKey answers -1 for an unknown key, while the indexer throws
			// KeyNotFoundException.
			Assert.Equal(-1, _settings.IndexOfKey("Start"));
			Assert.Throws<KeyNotFoundException>(() => _settings["Start"]);
		}

		[Fact]
		public void ChangingAKeyReindexesTheItemWhileItIsInTheCollection()
		{
			_duration.ColumnKey = "Finish";
			Assert.False(_settings.ContainsKey("Duration"));
			Assert.Same(_duration, _settings["finish"]);

			// A null key takes the item out of the key index but keeps it in the list, so the
			// later key "Start" indexes it again at position 1.
			_duration.ColumnKey = null;
			Assert.False(_settings.ContainsKey("Finish"));

			_duration.ColumnKey = "Start";
			Assert.Equal(1, _settings.IndexOfKey("Start"));

			// a removed item gives up its key and takes no new one
			_settings.Remove(_name);
			// Once removed, _name is no longer followed, so its new key is not indexed and "Name"
			// is free for another item.
			_name.ColumnKey = "Work";
			Assert.False(_settings.ContainsKey("Work"));
			_settings.Add(new Settings("Name"));
			Assert.NotSame(_name, _settings["Name"]);

			_settings.Clear();
			Assert.False(_settings.ContainsKey("Start"));
		}

		[Fact]
		public void DuplicateAndReservedKeysAreRefused()
		{
			Assert.Throws<InvalidOperationException>(() => _settings.Add(new Settings("NAME")));
			Assert.Throws<InvalidOperationException>(() => _settings[1] = new Settings("name"));
			Assert.Throws<InvalidOperationException>(() => _duration.ColumnKey = "name");
			Assert.Throws<InvalidOperationException>(() => Create("Reserved").Add(new Settings("reserved")));
			Assert.Throws<ArgumentNullException>(() => _settings.Add(null));
			// Every refused change above left the collection as it was.
			Assert.Equal(2, _settings.Count);
			Assert.Same(_name, _settings["Name"]);

			// replacing an item by one with its key, and items without a key, are allowed
			var other = new Settings("duration");
			// Index 1 holds Duration, so putting another "duration" there is no duplicate: the old
			// item's key leaves with it.
			_settings[1] = other;
			Assert.Same(other, _settings["Duration"]);
			_settings.Add(new Settings(null));
			_settings.Add(new Settings(null));
			// Items with a null key may repeat because a null key is never indexed.
			Assert.False(_settings.ContainsKey(null));
		}

		[Fact]
		public void AStringKeyThatIsNoKeyFallsBackOnTheIndexInOneListOrAll()
		{
			Settings found, text = new Settings("Text1"), shadow = new Settings("name");
			// A string that is no key but reads as a number is taken as an index by the indexer;
			// TryGetItem below does not fall back this way.
			Assert.Same(_name, _settings["0"]);
			Assert.Throws<KeyNotFoundException>(() => _settings["2"]);
			Assert.False(_settings.TryGetItem("0", out found));

			// the table's columns: built-in ones, then custom ones; a key is taken from the first list that has it
			var customs = Create();
			customs.Add(text);
			customs.Add(shadow);
			// Positions run across the lists in order: _settings gives 0 and 1, customs gives 2
			// and 3.
			var all = new KeyedAggregateCollection<Settings, string> { Collections = new[] { _settings, customs } };

			// Both lists hold a "name", and the first list wins, so shadow is reached only through
			// its index 3.
			Assert.Same(_name, all["NAME"]);
			Assert.Equal(2, all.IndexOfKey("text1"));
			Assert.Same(shadow, all["3"]);
			Assert.Throws<KeyNotFoundException>(() => all["4"]);
		}
	}
}
