/*
 * A Unity test component that drives a SQLite helper singleton and file I/O from keyboard
 * shortcuts and one on-screen button. Shortcuts start coroutines that load files packaged in the
 * Android APK through WWW, then either write them to a text file under persistentDataPath or store
 * them as rows in the test database. Reads from the game database are turned into text for the GUI
 * label. Each database step first selects a connection with SetCurrentDatabaseConnection, and the
 * read and store paths close it again with CloseConnection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;
using System;
using Spine.Unity;

public class DatabaseTest : MonoBehaviour
{

	public string Key;
	/// <summary>
	/// Static, so every instance shares it; OnGUI shows it every pass, and CreateDatabase appends
	/// exception messages to it.
	/// </summary>
	public static string m_ShowData = "nothing";
	/// <summary>
	/// Fixed GUI rectangles in pixels, stacked 110 px apart down the left edge.
	/// </summary>
	Rect showDataRect = new Rect(0, 0, 100, 100);
	Rect labelRect = new Rect(0, 110, 250, 100);
	Rect btnPantsRect = new Rect(0, 220, 100, 100);
	Rect btnShoesRect = new Rect(0, 330, 100, 100);
	Rect btnTopRect = new Rect(0, 440, 100, 100);
	Rect btnFaceRect = new Rect(0, 550, 100, 100);

	/// <summary>
	/// The {0} placeholder takes the table name through string.Format; OnlyID autoincrements, so
	/// inserts may leave it out.
	/// </summary>
	private string _creatTable = "CREATE TABLE {0} (OnlyID INTEGER PRIMARY KEY ASC AUTOINCREMENT UNIQUE NOT NULL, NickName TEXT NOT NULL DEFAULT NickName, Talent TEXT, RoleID TEXT NOT NULL DEFAULT (1), BombID TEXT DEFAULT (0) NOT NULL);";

	// Use this for initialization
	IEnumerator Start()
	{
		// Waits one frame before the first run of TestSqlCommand.
		yield return null;
		TestSqlCommand();
	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.R))
		{
			ReadTextAndWrite();
		}
		if (Input.GetKeyDown(KeyCode.S))
		{
			ReadTextAndStoreSqlite();
		}
		if (Input.GetKeyDown(KeyCode.T))
		{
			ShowData();
		}
		if (Input.GetKeyDown(KeyCode.Q))
		{
			ReadPictureAndStore();
		}
		if (Input.GetKeyDown(KeyCode.W))
		{
			ReadBinaryToPic();
		}
		if (Input.GetKeyDown(KeyCode.C))
		{
			CreateDatabase();
		}
		// Both checks test C, so one press runs CreateDatabase and then TestSqlCommand in the same
		// frame.
		if (Input.GetKeyDown(KeyCode.C))
		{
			TestSqlCommand();
		}
		if (Input.GetKeyDown(KeyCode.O))
		{
			ConnectDatabase();
		}
		if (Input.GetKeyDown(KeyCode.J))
		{
			ContainString();
		}
	}

	void OnGUI()
	{
		// The query runs only on a click; between clicks the label redraws the result held in
		// m_ShowData.
		if (GUI.Button(showDataRect, "ShowText"))
		{
			m_ShowData = ShowData();
		}
		GUI.Label(labelRect, m_ShowData);
	}
	void ContainString()
	{
		if (!Singleton<SQLiteHelper>.Instance.SetCurrentDatabaseConnection(DatabaseFileName.TestDb))
			return;
		// Logs Yes or No depending on whether table1 has a column named Nams.
		if (Singleton<SQLiteHelper>.Instance.ExamineTableColumn("table1", "Nams"))
		{
			Debug.Log("Yes!");
		}
		else
		{
			Debug.Log("No!");
		}
	}
	void ConnectDatabase()
	{
		if (!Singleton<SQLiteHelper>.Instance.SetCurrentDatabaseConnection(DatabaseFileName.TestDb))
			return;
		// When Names is missing from table1 it is added as TEXT, so a later call logs true.
		if (Singleton<SQLiteHelper>.Instance.ExamineTableColumn("table1", "Names"))
		{
			Debug.Log("true");
		}
		else
		{
			Debug.Log("false");
			Singleton<SQLiteHelper>.Instance.AddTableColumn("table1", "Names", SQLiteHelper.SQLiteDataType.DT_TEXT);
		}
		Debug.Log("Successful!");
	}

	void CreateDatabase()
	{
		Debug.Log("EncryptDatabase");
		// The connection needs the URI=file: form, while CreateFile takes a plain file path to the
		// same location.
		string m_uri = string.Format("URI=file:{0}/{1}", new object[] { Application.persistentDataPath, DatabaseFileName.Test2Db });
		string path = string.Format("{0}/{1}", Application.persistentDataPath, DatabaseFileName.Test2Db);
		SqliteConnection.CreateFile(path);
		var dbcon = new SqliteConnection(m_uri);
		try
		{
			dbcon.Open();
			// The key can only be changed once Open has succeeded; any failure is also appended to
			// the label text.
			dbcon.ChangePassword(Encoding.UTF8.GetBytes("YOUR_DATABASE_PASSWORD"));
		}
		catch (Exception e)
		{
			m_ShowData += e.Message;
			Debug.Log(e.Message);
		}
		finally
		{
			dbcon.Close();
		}
		// dbcon is a local connection separate from the helper's, so both get closed.
		Singleton<SQLiteHelper>.Instance.CloseConnection();
	}

	void ReadBinaryToPic()
	{
		Debug.Log("ReadBinaryToPic");
		if (!Singleton<SQLiteHelper>.Instance.SetCurrentDatabaseConnection(DatabaseFileName.GameDb))
			return;
		// The condition arrays line up by index (column, operator, value); the value carries its
		// own SQL quotes, giving File = 'sample'.
		var reader = Singleton<SQLiteHelper>.Instance.ReadTableOR(new string[] { "ByteTable" }, new string[] { "File", "Byte" }, new string[] { "File" }, new string[] { "=" }, new string[] { "'sample'" });
		while (reader.Read())
		{
			// The as cast gives null if the column does not hold a byte array; only the first byte
			// is logged.
			var tempBytes = reader["Byte"] as Byte[];
			Debug.Log(tempBytes[0]);
		}
		Singleton<SQLiteHelper>.Instance.CloseConnection();
	}
	string ShowData()
	{
		if (!Singleton<SQLiteHelper>.Instance.SetCurrentDatabaseConnection(DatabaseFileName.GameDb))
			return "can't open database!";
		var reader = Singleton<SQLiteHelper>.Instance.ReadTableOR(new string[] { "characters_parts" }, new string[] { "id", "name" }, new string[] { "id", "id" }, new string[] { "=", "=" }, new string[] { "10010001", "10010002" });
		string showText = string.Empty;
		while (reader.Read())
		{
			// The id and name are joined with no separator, e.g. 10010001 followed directly by
			// that row's name.
			showText += reader[0];
			showText += reader[1];
		}
		Singleton<SQLiteHelper>.Instance.CloseConnection();
		return showText;
	}

	void StoreTextData(string tableName, string fileName, string content)
	{
		if (!Singleton<SQLiteHelper>.Instance.SetCurrentDatabaseConnection(DatabaseFileName.TestDb))
			return;
		// The two values fill the columns in order and go in as written, so callers pass them
		// already quoted.
		Singleton<SQLiteHelper>.Instance.InsertValues(tableName, new string[] { fileName, content });
		Singleton<SQLiteHelper>.Instance.CloseConnection();
	}

	void StoreByteData(string tableName, string fileName, byte[] content)
	{
		if (!Singleton<SQLiteHelper>.Instance.SetCurrentDatabaseConnection(DatabaseFileName.TestDb))
			return;
		// Writes the blob into the Byte column of rows whose File equals fileName.
		Singleton<SQLiteHelper>.Instance.UpdateBlob(tableName, "Byte", content, "File", "=", string.Format("'{0}'", fileName.Replace("'", "''")));
		Singleton<SQLiteHelper>.Instance.CloseConnection();
	}

	IEnumerator LoadBinaryDataAndStoreSqlite(string url, string tableName, string fileName)
	{
		var w = new WWW(url);
		yield return w;
		if (!string.IsNullOrEmpty(w.error))
		{
			Debug.LogError(w.error);
			yield break; // Exit if we are offline
		}
		if (!w.isDone)
			yield return null;
		StoreByteData(tableName, fileName, w.bytes);
	}

	void ReadPictureAndStore()
	{
		Debug.Log("ReadPictureAndStore");
		string filePath = string.Empty;
		// dataPath plus !/assets/ addresses the APK's assets folder, where StreamingAssets files
		// are packed.
		filePath = "jar:file://" + Application.dataPath + "!/assets//sample.jpg";
		// The coroutine runs over later frames, so this method returns before the picture is
		// stored.
		StartCoroutine(LoadBinaryDataAndStoreSqlite(filePath, "ByteTable", "sample"));
	}

	void ReadTextAndStoreSqlite()
	{
		Debug.Log("ReadTextAndStoreSqlite");
		string filePath = string.Empty;
		filePath = "jar:file://" + Application.dataPath + "!/assets//TestText.txt";
		StartCoroutine(LoadTextAndStoreSqlite(filePath));
	}

	IEnumerator LoadTextAndStoreSqlite(string url)
	{
		var w = new WWW(url);
		yield return w;
		if (!string.IsNullOrEmpty(w.error))
		{
			Debug.LogError(w.error);
			yield break; // Exit if we are offline
		}
		if (!w.isDone)
			yield return null;
		string storeText = Encoding.UTF8.GetString(w.bytes);
		// Single quotes are doubled and the text wrapped in quotes to form a SQL literal: it's
		// becomes 'it''s'.
		storeText = string.Format("'{0}'", storeText.Replace("'", "''"));
		StoreTextData("TextFile", "'TestText'", storeText);
	}

	void ReadTextAndWrite()
	{
		Debug.Log("ReadText");
		string filePath = string.Empty;
		filePath = "jar:file://" + Application.dataPath + "!/assets//TestText.txt";
		StartCoroutine(LoadTextAndWrite(filePath));
	}

	IEnumerator LoadTextAndWrite(string url)
	{
		var w = new WWW(url);
		yield return w;
		if (!string.IsNullOrEmpty(w.error))
		{
			Debug.LogError(w.error);
			yield break; // Exit if we are offline
		}
		if (!w.isDone)
			yield return null;
		// The header line goes before the loaded file's bytes.
		WriteText(w.bytes, "This is Load By TestText.txt:\r\n");
	}

	/// <summary>
	/// Callers that pass only bytes get the default two-line header.
	/// </summary>
	void WriteText(byte[] bStream, string testBegin = "This Text Begin..       end.\r\n这是第二行a ！、、、、end。")
	{
		Debug.Log("WriteText");
		string filePath = string.Empty;
		filePath = Application.persistentDataPath + "/WriteText.txt";
		FileStream fs;
		//第一步创建文件
		FileInfo fi = new FileInfo(filePath);
		// Deleting any earlier output means each call writes a fresh file.
		if (fi.Exists)
		{
			fi.Delete();
		}
		fs = fi.Create();
		//第二步写文本
		byte[] bBegin = Encoding.UTF8.GetBytes(testBegin);
		// The header is encoded as UTF-8; bStream is written after it byte for byte.
		fs.Write(bBegin, 0, bBegin.Length);
		fs.Write(bStream, 0, bStream.Length);
		fs.Close();
		fs.Dispose();
	}

	void TestSqlCommand()
	{
		Debug.Log(ConvertString.ConvertO4T("OnlyID", "13579ACE"));
		Debug.Log(ConvertString.ConvertO4T("NickName", "13579ACE"));
		Debug.Log(ConvertString.ConvertO4T("Talent", "13579ACE"));
		Debug.Log(ConvertString.ConvertO4T("RoleID", "13579ACE"));
		Debug.Log(ConvertString.ConvertO4T("BombID", "13579ACE"));
		Debug.Log(ConvertString.ConvertO4T("1", "13579ACE"));
		// Feeds ConvertO4T's output for 1 back into ConvertT4O with the same key, so its log can
		// be set beside the one logged just before.
		Debug.Log(ConvertString.ConvertT4O(ConvertString.ConvertO4T("1", "13579ACE"), "13579ACE"));
	}
}

namespace SQLiteTutorial
{
	/// <summary>
	/// Adds nothing to Exception but a type of its own, passing the message straight to the base
	/// class.
	/// </summary>
	public class SQLiteException : Exception
	{
		public SQLiteException(string message) : base(message)
		{
		}
	}
}
