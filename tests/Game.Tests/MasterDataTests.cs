/*
 * Each test starts from freshMaster, which resets the engine host and points it at the project's
 * Resources folder before reading Master.Instance, so no test sees another's tables. Data then
 * comes in either as the shipped master.json or as a one-table string from wordTable, through Add
 * (done on return) or AddAsync (finished by stepping frames until its callback runs). Records are
 * read back through FindEntity and each entity's Find or FindCollection. The Set test alone builds
 * a CardDetail straight from a dictionary, with no Master involved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The master data: the shipped file through Master.Add/AddAsync, the entities' Find and condition
// search, and the rules of EntityBase and DetailBase.
public class MasterDataTests
{
	/// <summary>
	/// Walks up from the folder holding the test assembly until an ancestor contains
	/// src/Resources/MasterData/master.json, then returns that ancestor's src/Resources.
	/// </summary>
	static string resourcesPath()
	{
		DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
		while( dir != null && !File.Exists(Path.Combine(dir.FullName, "src", "Resources", "MasterData", "master.json")) )
		{
			dir = dir.Parent;
		}
		return Path.Combine(dir.FullName, "src", "Resources");
	}

	static void reset()
	{
		EngineHost.Reset();
		EngineHost.ResourcesPath = resourcesPath();
	}

	static Master freshMaster()
	{
		// Instance is read only after the host has been reset and given its resources path.
		reset();
		return Master.Instance;
	}

	static string shippedJson()
	{
		return File.ReadAllText(Path.Combine(resourcesPath(), "MasterData", "master.json"));
	}

	// A one-table master file: m_word with word_type defaulting to 7 and the given rows.
	static string wordTable(string _extraTable, string _rows)
	{
		// For example, wordTable("", "{\"c1\": 1, \"c2\": \"\", \"c3\": \"\"}") yields {"m_word":
		// {table_name, header of c1 word_no 0, c2 word_type 7, c3 word_text "-", rows [that
		// row]}}. _extraTable goes inside the outer braces before m_word, so it must end with a
		// comma.
		return "{" + _extraTable + "\"m_word\": {\"table_name\": \"m_word\", \"header\": {"
			+ "\"c1\": {\"name\": \"word_no\", \"default\": 0}, \"c2\": {\"name\": \"word_type\", \"default\": 7}, \"c3\": {\"name\": \"word_text\", \"default\": \"-\"}},"
			+ " \"rows\": [" + _rows + "]}}";
	}

	[Fact]
	public void ShippedMasterIsFoundThroughTheEntities()
	{
		Master master = freshMaster();
		master.Add(shippedJson());

		Assert.True(master.ParseEnd);
		CardDetail card = master.FindEntity<CardEntity>().Find(3);
		Assert.Equal("Card 3", card.Name);
		Assert.Equal(new DateTime(2020, 1, 1), card.ReleaseDate);
		Assert.Equal("Chara 3", master.FindEntity<CharaEntity>().Find(card.CharaNo).Name);
		Assert.NotNull(master.FindEntity<AttackEntity>().Find(card.AttackNo2));
		Assert.NotNull(master.FindEntity<SpecialAttackEntity>().Find(card.SpecialAttackNo));

		// a quest leads to its rounds and their enemies
		List<RoundDetail> rounds = master.FindEntity<RoundEntity>().FindCollection("questNo == 1");
		Assert.Equal(3, rounds.Count);
		Assert.NotNull(master.FindEntity<EnemyEntity>().Find(rounds[0].EnemyNo1));

		List<CardDetail> found = master.FindEntity<CardEntity>().FindCollection("itemNo > 3 , forceNo == 2");
		Assert.Single(found);
		Assert.Equal(5, found[0].ItemNo);
	}

	[Fact]
	public void AddAsyncBuildsTheEntitiesOverFramesThenCallsBack()
	{
		Master master = freshMaster();
		string json = shippedJson();
		object received = null;
		// The last argument, "done", is what the callback receives, so received turning non-null
		// marks the end of the asynchronous build.
		master.AddAsync(ref json, delegate(object _data) { received = _data; }, "done");

		// Stops as soon as the callback has run; the 500-frame cap makes a build that never calls
		// back fail the assertion instead of looping forever.
		for( int i = 0; i < 500 && received == null; i++ )
		{
			EngineHost.Step();
		}

		Assert.Equal("done", received);
		Assert.True(master.ParseEnd);
		Assert.Equal(3, master.FindEntity<TitleEntity>().GetRecodeCount());
		Assert.Equal("Card 6", master.FindEntity<CardEntity>().Find(6).Name);
	}

	[Fact]
	public void ConditionSearchAppliesEachOperatorAndAllUnits()
	{
		Master master = freshMaster();
		master.Add(shippedJson());
		TitleEntity titles = master.FindEntity<TitleEntity>();	// fame points 0, 100, 300

		Assert.Single(titles.FindCollection("famePt == 100"));
		// With fame points 0, 100 and 300, != keeps 0 and 300.
		Assert.Equal(2, titles.FindCollection("famePt != 100").Count);
		Assert.Single(titles.FindCollection("famePt < 100"));
		Assert.Equal(2, titles.FindCollection("famePt <= 100").Count);
		Assert.Single(titles.FindCollection("famePt > 100"));
		Assert.Equal(2, titles.FindCollection("famePt >= 100").Count);
		// Comma-separated units must all hold: 0 fails > 0 and 300 fails <= 100, which leaves only
		// the 100-point title.
		Assert.Single(titles.FindCollection("areaNo == 1, famePt > 0, famePt <= 100"));
		Assert.Single(titles.FindCollection("name == Title 2"));
		// strings know only == and !=; a member the row lacks matches nothing
		Assert.Empty(titles.FindCollection("name > Title 1"));
		Assert.Empty(titles.FindCollection("noSuchMember == 1"));
	}

	[Fact]
	public void EmptyCellTakesTheHeaderDefaultInAddAndKeepsTheFieldInAddAsync()
	{
		Master master = freshMaster();
		master.Add(wordTable("", "{\"c1\": 1, \"c2\": \"\", \"c3\": \"\"}"));
		WordDetail word = master.FindEntity<WordEntity>().Find(1);
		// Both cells were empty, so Add filled them from the header defaults, 7 and "-".
		Assert.Equal(7, word.WordType);
		Assert.Equal("-", word.WordText);

		// AddAsync hands the empty cell to Set as it is: a number keeps its initial value
		string json = wordTable("", "{\"c1\": 1, \"c2\": \"\", \"c3\": \"\"}");
		master.AddAsync(ref json, delegate(object _data) { }, null);
		// The callback does nothing here, so the test steps five frames before reading the record
		// back.
		EngineHost.Step(5);
		word = master.FindEntity<WordEntity>().Find(1);
		Assert.Equal(0, word.WordType);
		Assert.Equal("", word.WordText);
	}

	[Fact]
	public void UnknownTableIsSkippedAndTheOthersLoad()
	{
		Master master = freshMaster();
		string unknown = "\"m_no_such_table\": {\"table_name\": \"m_no_such_table\", \"header\": {}, \"rows\": []},";
		master.Add(wordTable(unknown, "{\"c1\": 4, \"c2\": 1, \"c3\": \"Hi\"}"));

		Assert.True(master.ParseEnd);
		Assert.Equal("Hi", master.FindEntity<WordEntity>().Find(4).WordText);
	}

	[Fact]
	public void AddingATableAgainReplacesItsRecords()
	{
		Master master = freshMaster();
		master.Add(shippedJson());
		// This second Add carries only m_word, so the word table is rebuilt from its one row while
		// the card table from the first Add stays.
		master.Add(wordTable("", "{\"c1\": 9, \"c2\": 1, \"c3\": \"New\"}"));

		WordEntity words = master.FindEntity<WordEntity>();
		Assert.Equal(1, words.GetRecodeCount());
		Assert.Null(words.Find(1));
		Assert.NotNull(master.FindEntity<CardEntity>().Find(1));
	}

	[Fact]
	public void SetConvertsJsonValuesToTheFieldTypes()
	{
		Dictionary<string, object> row = new Dictionary<string, object>();
		row["itemNo"] = 12L;				// long -> int
		row["styleExpUprate"] = 1.5;		// double -> float
		row["hpMax"] = "300";				// numeric text -> int
		row["releaseDate"] = "2021-02-03 04:05:06";
		row["name"] = 5L;					// number -> string
		row["noSuchField"] = 1L;			// ignored
		CardDetail card = new CardDetail(row);

		Assert.Equal(12, card.ItemNo);
		Assert.Equal(1.5f, card.StyleExpUprate);
		Assert.Equal(300, card.HpMax);
		Assert.Equal(new DateTime(2021, 2, 3, 4, 5, 6), card.ReleaseDate);
		Assert.Equal("5", card.Name);
	}

	[Fact]
	public void LocalizedTextLoadsEveryLine()
	{
		reset();
		// Only reset runs before these reads; errorMessageRetry holds a format slot, which
		// string.Format fills with "x".
		Assert.Equal("OK", LocalizedString.Get("ok"));
		Assert.Equal("A network error occurred (x). Retry?", string.Format(LocalizedString.Get("errorMessageRetry"), "x"));
		Assert.Equal("END", LocalizedString.Instance.GetValue("tips4"));
	}
}
