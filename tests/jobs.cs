/*
 * xUnit tests that play the game through the example's scene and console commands. They check its
 * static state, the shown total, the lines printed for the Android activity and the preferences
 * file. The constructor moves each test into a new temporary folder, so PlayerPrefs.txt starts
 * absent. It then calls start, which returns every static field of the game, stub and example
 * assemblies to its initial value before building the scene. Tests that quit and call start again
 * keep the same folder, so they see what the game saved. Helpers read the captured console,
 * chiefly history, which asks the game for its roll history and parses the activity's reply.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job of the game, played through the example's scene and commands
public class jobs
{
    /// <summary>
    /// Pixel points on the 600 by 1000 screen: the plus and minus buttons, and a spot that is
    /// tapped twice in a row for a double tap.
    /// </summary>
    const string plus = "tap 143 92", minus = "tap 457 92", doubleTap = "tap 300 850";
    StringWriter output;
    demo game;

    public jobs()
    {
        // A new folder per test, so the preferences file starts absent and no saved state carries
        // over.
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        start();
    }

    // A new start of the program: static state as a new process has it, then the example's scene
    unsafe void start()
    {
        // The runtime runs a static constructor only once per process. So for each type, except
        // open generics and compiler-made types (names starting with <), every non-constant static
        // field is set to its default. The type initializer is then called directly through a
        // function pointer, rerunning field initializers such as PlayerLoop's object list.
        foreach (Type t in new[] { typeof(demo), typeof(GameObject), typeof(Program) }.SelectMany(a => a.Assembly.GetTypes()))
            if (!t.ContainsGenericParameters && !t.Name.StartsWith("<"))
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral))
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                if (t.TypeInitializer != null) ((delegate*<void>)t.TypeInitializer.MethodHandle.GetFunctionPointer())();
            }
        // A fresh writer on each start, so output read after a restart holds only what the new run
        // printed.
        Console.SetOut(output = new StringWriter());
        game = Program.scene();
    }

    /// <summary>
    /// Returns everything printed since the last start, not just the output of these commands.
    /// </summary>
    string run(params string[] commands)
    {
        foreach (string c in commands) Program.command(c);
        return output.ToString();
    }

    /// <summary>
    /// Projects the die's centre through the main camera and truncates it to whole pixels; how can
    /// turn it into a hold or another command.
    /// </summary>
    string tapOn(string die, string how = "tap {0} {1}")
    {
        Vector3 p = Camera.main.WorldToScreenPoint(Dice.diceList[die].die.transform.position);
        return string.Format(how, (int)p.x, (int)p.y);
    }

    string shown() { return GameObject.Find("total").GetComponent<GUIText>().text; }
    Die die(string name) { return Dice.diceList[name].die; }

    /// <summary>
    /// The argument x makes send pass a string. The reply line is activity: openHistory followed by
    /// entries joined by semicolons. Substring(21) drops that 21-character prefix, and an empty
    /// history gives no entries.
    /// </summary>
    string[] history()
    {
        run("send openHistory x");
        string sent = output.ToString().Split('\n').Last(l => l.StartsWith("activity: openHistory")).Substring(21).Trim();
        return sent == "" ? new string[0] : sent.Split(';');
    }

    [Fact]
    public void start_with_no_saved_state()
    {
        Assert.Equal(7, tables.tableList.Count);
        Assert.Equal(1, demo.table);
        Assert.Equal("bg1", game.plane.renderer.material.mainTexture.name);
        Assert.Equal(demo.MODE_ROLL, demo.mode);
        Assert.Contains("activity: Launch", output.ToString());
    }

    [Fact]
    public void plus_and_minus_add_and_remove_dice()
    {
        // A wait after each plus lets the new die settle before the next tap and before the total
        // is read.
        run(plus, "wait 1", plus, "wait 1");
        Assert.Equal(2, Dice.diceList.Count);
        Assert.Equal((die("die1").getVal + die("die2").getVal).ToString(), shown());
        run(minus, "wait 1");
        // minus removes die2, the later die, and leaves die1.
        Assert.Equal(new[] { "die1" }, Dice.diceList.Keys);
        Assert.Equal(die("die1").getVal.ToString(), shown());
    }

    [Fact]
    public void double_tap_rolls()
    {
        run(plus, "wait 1");
        int before = history().Length;
        // isRolling is checked before any frame has passed after the taps. The settled roll then
        // adds one history entry that starts with ##value##.
        run(doubleTap, doubleTap);
        Assert.True(game.dice.isRolling(1));
        run("wait 1");
        Assert.Equal(before + 1, history().Length);
        Assert.StartsWith("##" + die("die1").getVal + "##", history().Last());
    }

    [Fact]
    public void a_jolt_rolls_and_a_steady_tilt_does_not()
    {
        // The first wait lets the steady tilt settle. A second wait under the same tilt adds
        // nothing, while the one-frame jump from shake starts a roll.
        run(plus, "tilt 0 0 -1", "wait 1");
        int before = history().Length;
        run("wait 1");
        Assert.Equal(before, history().Length);
        run("shake 1 0 -1", "wait 1");
        Assert.Equal(before + 1, history().Length);
    }

    [Fact]
    public void a_tap_kicks_a_die_and_the_die_menu_freezes_it()
    {
        run(plus, "wait 1", plus, "wait 1");
        run(tapOn("die1"));
        Assert.True(game.dice.isRolling("die1"));
        run("wait 1");
        // A 0.7 s hold on the settled die opens its menu.
        run(tapOn("die1", "hold {0} {1} 0.7"));
        Assert.Equal("Freeze", game.dm.btnFreeze.GetComponent<UILabel>().text);
        run("send onFreezeBtnPressed", "wait 1");
        Assert.True(die("die1").isFrozen);
        Assert.False(game.dm.isActive());
        // The frozen die keeps its exact rotation through a roll, and only die2 counts toward the
        // total.
        Quaternion held = die("die1").transform.rotation;
        run(doubleTap, doubleTap, "wait 1");
        Assert.Equal(held, die("die1").transform.rotation);
        Assert.Equal(die("die2").getVal.ToString(), shown());
    }

    [Fact]
    public void escape_and_menu_move_between_modes()
    {
        run("key Escape");
        Assert.Equal(demo.MODE_PAUSE, demo.mode);
        Assert.Equal(0, Time.timeScale);
        run("send JavaMessage menu_pressed");
        Assert.True(game.menuPanel.active && !game.pausdPanel.active);
        run("send JavaMessage escape_pressed");
        Assert.Equal(demo.MODE_ROLL, demo.mode);
        Assert.Equal(1, Time.timeScale);
        // \r is removed so the check also holds where lines end in \r\n.
        Assert.Contains("activity: setMode 1\nactivity: setMode 4\nactivity: setMode 2", output.ToString().Replace("\r", ""));
        // From roll mode, the first Escape pauses and the second ends the loop.
        run("key Escape", "key Escape");
        Assert.False(PlayerLoop.running);
    }

    [Fact]
    public void a_settings_message_applies()
    {
        // The short wait gives the frames the game needs to apply the message.
        run(plus, "wait 1", "send JavaMessage 0;0;0;0;1;2;7;1;3;0;0;1;1;0;1;0;3;0", "wait 0.1");
        Assert.Equal(new Vector3(0, -100, 0), Physics.gravity);
        Assert.Equal(new Vector3(3, 3, 3), die("die1").transform.localScale);
        Assert.Equal(6.5f, game.floor.transform.position.y);
        Assert.Equal(new Color(0.06f, 0.55f, 0), game.plane.renderer.material.color);
        Assert.False(demo.p_mode);
    }

    [Fact]
    public void history_is_sent_and_cleared()
    {
        // Even with no tap, one second from the start leaves one history entry.
        run("wait 1");
        Assert.Single(history());
        run(doubleTap, doubleTap, "wait 1");
        Assert.Equal(2, history().Length);
        run("send JavaMessage clear_history");
        Assert.Empty(history());
    }

    [Fact]
    public void backgrounds_by_message_swipe_and_file()
    {
        // Choosing a background while the menu is open sets it for table 1 and returns to roll
        // mode.
        run("send JavaMessage menu_pressed", "send setTableBG 7");
        Assert.Equal("7", tables.tableList[1].textureName);
        Assert.Equal(demo.MODE_ROLL, demo.mode);
        // The right-to-left drag across the lower screen shows bg1; the drag back shows background
        // 12.
        run("send loadBG 12", "drag 400 850 100 850");
        Assert.Equal("bg1", game.plane.renderer.material.mainTexture.name);
        run("drag 100 850 400 850");
        Assert.Equal("12", tables.tableList[1].textureName);
        // The background is added straight through the tables object and saved by quit; the
        // restart loads it as a compressed texture.
        game.tbl.addNewBG("mine", "/sdcard/mine.png");
        run("quit");
        start();
        Assert.Equal("mine", game.plane.renderer.material.mainTexture.name);
        Assert.True(((Texture2D)game.plane.renderer.material.mainTexture).compressed);
        Assert.Equal("mine;/sdcard/mine.png", game.tbl.getBGs());
        // a locale that writes decimals with a comma still reads the colour backgrounds
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        start();
        run("send JavaMessage menu_pressed", "send setTableBG 7");
        // The culture is restored before the assert, so a failure cannot leave later tests running
        // in de-DE.
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(new Color(0.06f, 0.55f, 0), game.plane.renderer.material.color);
    }

    [Fact]
    public void dice_colours()
    {
        // The colour set from the menu applies to dice added afterwards; setDieColor takes a name
        // and a colour joined by a semicolon and recolours one die.
        run(plus, "wait 1", "send JavaMessage menu_pressed", "send setDiceColor blue", plus, "wait 1", "send setDieColor die1;green");
        Assert.Equal(Color.green, die("die1").renderer.material.color);
        Assert.Equal(Color.blue, die("die2").renderer.material.color);
        Assert.Equal("d6p-green,d6p-blue", game.dice.getDiceOnTable(1));
    }

    [Fact]
    public void tables_move_on_and_a_saved_table_comes_back()
    {
        run(plus, "wait 1", "key F3", "key F6");
        Assert.Equal(2, demo.table);
        Assert.False(die("die1").gameObject.active);
        Assert.Equal("2", tables.tableList[2].textureName);
        run("key F5", "wait 1");
        Assert.Equal("d6p-red", game.dice.getDiceOnTable(2));
        Assert.Equal("1", tables.tableList[2].textureName);
    }

    [Fact]
    public void quit_saves_and_a_new_start_restores()
    {
        run(plus, "wait 1", "key F3", "send JavaMessage menu_pressed", "send setTableBG 5", "key F6", "send setDiceColor blue", plus, "wait 1");
        string[] entries = history();
        run("quit");
        start();
        Assert.Equal(2, demo.table);
        // The dice of both tables, the current table and table 1's background all come back from
        // the saved file. die1 stays hidden because table 2 is shown.
        Assert.Equal("1:d6p-red|2:d6p-blue", game.dice.getCurrentTables());
        Assert.False(die("die1").gameObject.active);
        Assert.Equal("5", tables.tableList[1].textureName);
        Assert.Equal(new[] { "d6p-red", "1" }, tables.getSavedTable("tbl1"));
        Assert.Equal(entries, history());
        run("quit");
        // Changing the saved bundle_version makes the next start drop the saved dice and return to
        // table 1.
        File.WriteAllLines("PlayerPrefs.txt", File.ReadAllLines("PlayerPrefs.txt").Select(l => l.StartsWith("bundle_version") ? "bundle_version=2" : l));
        start();
        Assert.Empty(Dice.diceList);
        Assert.Equal(1, demo.table);
    }

    [Fact]
    public void a_landscape_screen_gives_the_landscape_layout()
    {
        // A screen wider than it is high; the short wait gives the layout time to change.
        run("screen 1000 600", "wait 0.1");
        Assert.False(demo.p_mode);
        Assert.Equal(28, game.rollCamera.camera.fieldOfView);
        Assert.Equal(new Vector3(3, 1, 5), game.plane.transform.localScale);
    }

    [Fact]
    public void ads_move_the_top_wall_and_show_remove_ads()
    {
        run("send JavaMessage menu_pressed");
        // Find skips inactive objects, so null here means the button is not shown.
        Assert.Null(GameObject.Find("_removeadsBtn"));
        run("send JavaMessage menu_pressed", "send setAds 100", "send JavaMessage menu_pressed");
        // Compared to three decimal places.
        Assert.Equal(12.288f, game.wall3.transform.position.z, 3);
        Assert.NotNull(GameObject.Find("_removeadsBtn"));
    }

    [Fact]
    public void menu_buttons_reach_the_activity()
    {
        // Each menu handler sends its call to the activity, and exitPressed also ends the loop.
        string said = run("send settings", "send setDiceColor", "send setBackground", "send removeAds", "send openHelp", "send exitPressed");
        foreach (string call in new[] { "Settings", "setDiceColor", "setBackground", "removeAds", "showHelp" })
            Assert.Contains("activity: " + call + "\n", said.Replace("\r", ""));
        Assert.False(PlayerLoop.running);
    }

    [Fact]
    public void landing_vibrates_only_when_vibration_is_on()
    {
        Assert.Contains("activity: vibrateOnColl", run("wait 0.2", plus, "wait 1"));
        // Clearing the writer keeps the earlier vibration line out of the next check.
        output.GetStringBuilder().Clear();
        // After this settings message, the landing still plays the die's sound but sends no
        // vibration.
        string said = run("send JavaMessage 1;0;1;0;1;1", doubleTap, doubleTap, "wait 1");
        Assert.DoesNotContain("vibrateOnColl", said);
        Assert.Contains("sound: die1", said);
    }

    [Fact]
    public void a_die_with_no_readable_face_is_kicked_again()
    {
        run(plus, "wait 1");
        // Tipped 45 degrees about x, every face is at least 45 degrees from up (dot 0.707, below
        // 0.9), so no value reads. Opening and closing the menu and two seconds of play get the
        // die kicked until a face reads.
        die("die1").transform.rotation = Quaternion.Euler(new Vector3(45, 0, 0));
        Assert.Equal(-1, die("die1").getVal);
        run("send JavaMessage menu_pressed", "send JavaMessage menu_pressed", "wait 2");
        Assert.NotEqual(-1, die("die1").getVal);
        Assert.Equal(die("die1").getVal.ToString(), shown());
    }

    [Fact]
    public void tables_formats()
    {
        // Both entries start with 2, and table 2 ends up named b.
        game.tbl.loadTablesState("2;a;3|2;b;4");
        Assert.Equal("b", tables.tableList[2].tableName);
        // Only x is loaded; neither the malformed middle entry nor y after it survives.
        game.tbl.loadSavedTables("x#d6p-red#1@bad@y#d6p-red#2");
        Assert.Equal(new[] { "x" }, tables.savedTables.Keys);
        Assert.Equal(new[] { "d6p-red", "1" }, tables.getSavedTable("x"));
        tables other = new tables();
        // The entry named 1 is not kept, while c is.
        other.loadBGs("1;/sdcard/a.png|c;/sdcard/c.png");
        Assert.Equal("c;/sdcard/c.png", other.getBGs());
    }

    [Fact]
    public void dice_formats()
    {
        game.dice.loadDiceTypes("coin;heads,tails;0,1");
        // The loaded type joins the built-in d6p.
        Assert.Equal("d6p;1,2,3,4,5,6;1,2,3,4,5,6|coin;heads,tails;0,1", game.dice.getDiceTypes());
        game.dice.loadCurrentTables("3:coin-red,d6p-blue|1:d6p-red");
        // Tables come back ordered by number, whatever order they were loaded in.
        Assert.Equal("1:d6p-red|3:coin-red,d6p-blue", game.dice.getCurrentTables());
        Assert.Equal("coin|d6p", game.dice.getDiceGroups());
        Assert.Equal(1, Dice.diceList["die3"].grp);
    }
}
