/*
 * Tests the recent-files list, which keeps its entries in one registry value, "recent", under the
 * current user's key. xUnit builds a new instance for each test, so the constructor and Dispose
 * run around every test. The constructor saves the old value and empties it, and Dispose writes it
 * back and deletes the temp folder. Each test makes real files through NewFile, because the list
 * leaves out paths that do not exist.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using RecentFiler;
using Xunit;

// Each test starts from an empty list; the user's stored list is put back afterwards.
public class RecentFilerTests : IDisposable
{
    // Opened afresh for each use: under Mono, once the library closes its own key of this path,
    // a key opened before throws "marked for deletion".
    private RegistryKey key { get { return Registry.CurrentUser.CreateSubKey(@"Software\Info_2014"); } }
    /// <summary>
    /// The value stored before the test, or "" if there was none; in that case Dispose writes back
    /// an empty value rather than removing it.
    /// </summary>
    private readonly object saved;
    /// <summary>
    /// A new Guid-named folder for each test instance, so tests never share files; Dispose deletes
    /// it with everything in it.
    /// </summary>
    private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    public RecentFilerTests()
    {
        saved = key.GetValue("recent", "");
        key.SetValue("recent", "");
    }

    public void Dispose()
    {
        key.SetValue("recent", saved);
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Makes an empty file that exists, e.g. NewFile(3) gives dir/f3.his; it also serves as the
    /// selector over Range(0, 12).
    /// </summary>
    private string NewFile(int n)
    {
        string path = Path.Combine(dir, "f" + n + ".his");
        File.WriteAllText(path, "");
        return path;
    }

    [Fact]
    public void ListsNewestFirstAndIgnoresMissingFiles()
    {
        RecentFilesMaster recent = new RecentFilesMaster();
        // An empty list comes back as one empty string, not as an empty array.
        Assert.Equal(new[] { "" }, recent.getRecentFiles());
        string a = NewFile(1), b = NewFile(2);
        recent.addToRecentFiles(a);
        recent.addToRecentFiles(Path.Combine(dir, "missing.his"));
        recent.addToRecentFiles(b);
        Assert.Equal(new[] { b, a }, recent.getRecentFiles());
        // The registry keeps the entries oldest first, joined by '#', while getRecentFiles returns
        // them newest first.
        Assert.Equal(a + "#" + b, key.GetValue("recent"));
    }

    [Fact]
    public void KeepsAPathWithHashWhole()
    {
        RecentFilesMaster recent = new RecentFilesMaster();
        string a = NewFile(1);
        // '#' appears in both the folder name and the file name; re-adding this path must move it
        // to the front whole, neither duplicated nor split.
        string hash = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "C#")).FullName, "#2.his");
        File.WriteAllText(hash, "");
        recent.addToRecentFiles(hash);
        recent.addToRecentFiles(a);
        recent.addToRecentFiles(hash);
        Assert.Equal(new[] { hash, a }, recent.getRecentFiles());
    }

    [Fact]
    public void KeepsTenNewestAndMovesReAddedPathToFront()
    {
        RecentFilesMaster recent = new RecentFilesMaster();
        string[] files = Enumerable.Range(0, 12).Select(NewFile).ToArray();
        foreach (string f in files)
        {
            recent.addToRecentFiles(f);
        }
        recent.addToRecentFiles(files[5]);
        // After twelve adds only the ten newest remain, files[2] to files[11]; newest first that
        // is 11..2, and re-adding files[5] lifts it to the front: 5, 11, 10, 9, 8, 7, 6, 4, 3, 2.
        string[] expected = new[] { files[5] }.Concat(files.Skip(2).Reverse().Where(f => f != files[5])).ToArray();
        Assert.Equal(expected, recent.getRecentFiles());
    }

    [Fact]
    public void FindsPathInCaption()
    {
        RecentFilesMaster recent = new RecentFilesMaster();
        // A caption made of a number, a space and a path yields the path; a caption not of that
        // form yields "".
        Assert.Equal("/tmp/x.his", recent.getPathToRecentFile("1 /tmp/x.his"));
        Assert.Equal(@"C:\Data\x-1.his", recent.getPathToRecentFile(@"2 C:\Data\x-1.his"));
        Assert.Equal("", recent.getPathToRecentFile("Нет файлов"));
    }
}
