using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// 文件操作辅助类
/// </summary>
public static class FileHelper
{/// <summary>
 /// 删除指定目录下的所有目录和文件(保留当前目录)
 /// </summary>
 /// <param name="dir">目录路径</param>
	public static void CleanDirectory(string dir)
	{
		//删除dir文件夹中的所有子文件夹
		foreach (String subdir in Directory.GetDirectories(dir))
		{
			// Deletes the contents recursively but keeps dir itself.
			Directory.Delete(subdir, true);
		}
		//删除dir文件夹下的所有文件.
		foreach (var file in Directory.GetFiles(dir))
		{
			File.Delete(file);
		}
	}

	/// <summary>
	/// 复制目录（保留路径相对于源文件夹）
	/// </summary>
	/// <param name="srcDir">源文件夹</param>
	/// <param name="tgtDir">目标文件夹</param>
	public static void CopyDirectory(string srcDir, string tgtDir)
	{
		DirectoryInfo source = new DirectoryInfo(srcDir);
		DirectoryInfo target = new DirectoryInfo(tgtDir);

		// Rejects a target inside the source, including source itself (a sibling whose name only
		// begins with the source's name is not inside it). This check runs before the source's
		// existence is checked, so it throws even when the source is missing.
		if ((target.FullName + Path.DirectorySeparatorChar).StartsWith(source.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.CurrentCultureIgnoreCase))
		{
			throw new Exception("父目录不能拷贝到子目录！");
		}

		if (!source.Exists)
		{
			return;
		}

		if (!target.Exists)
		{
			target.Create();
		}

		FileInfo[] files = source.GetFiles();

		for (int i = 0; i < files.Length; i++)
		{
			// Joins with the platform's separator and overwrites existing files.
			File.Copy(files[i].FullName, Path.Combine(target.FullName, files[i].Name), true);
		}

		DirectoryInfo[] dirs = source.GetDirectories();

		for (int j = 0; j < dirs.Length; j++)
		{
			CopyDirectory(dirs[j].FullName, Path.Combine(target.FullName, dirs[j].Name));
		}
	}

}
