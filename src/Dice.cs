/*
 * Keeps a pool of physics dice as cube GameObjects, each filed by its generated name in diceList
 * and in order, and tied to a table number. All dice state is static, so every Dice instance
 * shares one pool. The methods for one table select its dice through onTable and then kick, hold,
 * hide, recolour or remove them. Dice types, groups and the dice on each table are saved and
 * restored as '|'-separated strings. Freezing a die sets sleep, makeBlindDraw copies sleep into
 * sleeping, and unsleepAllDice clears sleeping again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

// One die of the pool
public class RollingDie
{
    public Die die;
    public string type;         // key of Dice.dArray and Dice.dValues
    /// <summary>
    /// Kept as given even when recolorDie finds no such colour, so getDiceOnTable writes the same
    /// name back.
    /// </summary>
    public string color;
    public int grp;             // index into Dice.dGroups
    /// <summary>
    /// onTable filters on this, and the table save strings are keyed by it.
    /// </summary>
    public int tableNum;
    public bool sleep;          // held: set while the die is frozen
    public bool sleeping;       // left out of the count in progress
}

public class Dice : MonoBehaviour
{
    // group strings, fields split on ';', the first being the dice type
    public static ArrayList dGroups = new ArrayList();
    /// <summary>
    /// Keyed by GameObject name, "die1", "die2" and so on.
    /// </summary>
    public static Dictionary<string, RollingDie> diceList = new Dictionary<string, RollingDie>();
    /// <summary>
    /// Filled together with dValues in loadDiceTypes, so getDiceTypes finds a values entry for each
    /// key here.
    /// </summary>
    public static Dictionary<string, string[]> dArray = new Dictionary<string, string[]>();
    public static Dictionary<string, int[]> dValues = new Dictionary<string, int[]>();

    // die names in the order they were added
    private static List<string> order = new List<string>();
    /// <summary>
    /// Only grows, so a removed die's name is never reused.
    /// </summary>
    private static int dieNum = 0;

    private static List<RollingDie> onTable(int t)
    {
        // Walks order, so the result is in adding order: with die1 on table 0, die2 on table 1 and
        // die3 on table 0, onTable(0) gives die1 and then die3.
        return order.ConvertAll(n => diceList[n]).FindAll(d => d.tableNum == t);
    }

    //type;labels;values|type;labels;values, labels and values joined by ','
    public void loadDiceTypes(string s)
    {
        // Empty input gives one default type.
        if (s == string.Empty) s = "d6p;1,2,3,4,5,6;1,2,3,4,5,6";
        foreach (string t in s.Split('|'))
        {
            string[] f = t.Split(';');
            dArray[f[0]] = f[1].Split(',');
            // A repeated type overwrites the earlier one, and Int32.Parse throws on a value that
            // is not a whole number.
            dValues[f[0]] = Array.ConvertAll(f[2].Split(','), Int32.Parse);
        }
    }

    public string getDiceTypes()
    {
        List<string> types = new List<string>();
        foreach (KeyValuePair<string, string[]> t in dArray)
            types.Add(t.Key + ";" + string.Join(",", t.Value) + ";" + string.Join(",", dValues[t.Key]));
        return string.Join("|", types.ToArray());
    }

    public void loadDiceGroups(string s)
    {
        // Appends to what is there, so loading the same string twice doubles the groups.
        if (s != string.Empty) dGroups.AddRange(s.Split('|'));
    }

    public string getDiceGroups()
    {
        return string.Join("|", (string[])dGroups.ToArray(typeof(string)));
    }

    // kind is "type-colour"
    public void addDie(string kind)
    {
        addDie(kind, demo.table);
    }

    private void addDie(string kind, int t)
    {
        if (diceList.Count >= demo.MAX_DICE_NUMBER) return;
        // "d6p-red" gives type "d6p" and colour "red".
        string[] k = kind.Split('-');
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.name = "die" + (++dieNum);
        go.tag = "die";
        go.AddComponent<Rigidbody>();
        go.AddComponent<AudioSource>();
        RollingDie rd = new RollingDie();
        rd.die = go.AddComponent<Die>();
        rd.type = k[0];
        rd.tableNum = t;
        rd.grp = groupOf(k[0]);
        diceList.Add(go.name, rd);
        order.Add(go.name);
        // recolorDie looks the die up in diceList, so the die must be added first.
        recolorDie(go.name, k[1]);
        go.transform.localScale = Vector3.one * demo.dieSize;
        // Dropped at a random x and z in -5 to 5, with its centre half a die above zero.
        go.transform.position = new Vector3(UnityEngine.Random.Range(-5f, 5f), demo.dieSize / 2f, UnityEngine.Random.Range(-5f, 5f));
        rd.die.kickDie();
    }

    // the group whose first field is the type; one is appended when there is none
    private int groupOf(string type)
    {
        for (int i = 0; i < dGroups.Count; i++)
            if (((string)dGroups[i]).Split(';')[0] == type) return i;
        // ArrayList.Add returns the new index: with two groups, an unknown type is appended and 2
        // is returned.
        return dGroups.Add(type);
    }

    // the newest die on the current table
    public void removeDie()
    {
        List<RollingDie> dice = onTable(demo.table);
        // The last die of onTable is the newest because order keeps adding order.
        if (dice.Count > 0) destroy(dice[dice.Count - 1]);
    }

    public void removeDiceOnTable(int t)
    {
        // onTable returns a new list, so destroy can change diceList and order during the loop.
        onTable(t).ForEach(destroy);
    }

    private void destroy(RollingDie rd)
    {
        diceList.Remove(rd.die.name);
        order.Remove(rd.die.name);
        Destroy(rd.die.gameObject);
    }

    public string getDiceOnTable(int t)
    {
        return string.Join(",", onTable(t).ConvertAll(d => d.type + "-" + d.color).ToArray());
    }

    public void setDiceOnTable(int t, string s)
    {
        if (s == string.Empty) return;
        foreach (string kind in s.Split(',')) addDie(kind, t);
    }

    //tableNumber:kinds|tableNumber:kinds
    public string getCurrentTables()
    {
        List<string> current = new List<string>();
        // Writes only tables that have dice, such as "0:d6p-red,d6p-red|2:d6p-white".
        foreach (int t in tables.tableList.Keys)
            if (onTable(t).Count > 0) current.Add(t + ":" + getDiceOnTable(t));
        return string.Join("|", current.ToArray());
    }

    public void loadCurrentTables(string s)
    {
        if (s == string.Empty) return;
        foreach (string t in s.Split('|'))
        {
            // Splits at the first ':', since a table number contains none.
            int i = t.IndexOf(':');
            setDiceOnTable(Int32.Parse(t.Substring(0, i)), t.Substring(i + 1));
        }
    }

    public void disableDice(int t)
    {
        // Hidden dice stay in diceList and are still counted by onTable.
        onTable(t).ForEach(d => d.die.gameObject.SetActiveRecursively(false));
    }

    public void enableDice(int t)
    {
        onTable(t).ForEach(d => d.die.gameObject.SetActiveRecursively(true));
    }

    private static bool moves(RollingDie d)
    {
        // Any nonzero speed counts, so a die that is still drifting slowly is rolling.
        return d.die.rigidbody.velocity != Vector3.zero || d.die.rigidbody.angularVelocity != Vector3.zero;
    }

    public bool isRolling(int t)
    {
        return onTable(t).Exists(moves);
    }

    public bool isRolling(string name)
    {
        return moves(diceList[name]);
    }

    // held dice stay where they are
    public void randomRoll(int t)
    {
        onTable(t).FindAll(d => !d.sleep).ForEach(d => d.die.kickDie());
    }

    public void randomRoll(int t, Vector3 force)
    {
        onTable(t).FindAll(d => !d.sleep).ForEach(d => d.die.kickDie(force));
    }

    // held dice sit out the count of the roll to come
    public void makeBlindDraw(int t)
    {
        onTable(t).FindAll(d => d.sleep).ForEach(d => d.sleeping = true);
    }

    public static void unsleepAllDice(int t)
    {
        onTable(t).ForEach(d => d.sleeping = false);
    }

    public void toggleDieFreeze(string name)
    {
        // Toggles on the die's own isFrozen, and freeze sets sleep to match it.
        freeze(diceList[name], !diceList[name].die.isFrozen);
    }

    public void unfreezeAllDice()
    {
        foreach (RollingDie d in diceList.Values) freeze(d, false);
    }

    // a frozen die is held, and kinematic so that nothing moves it
    private static void freeze(RollingDie d, bool frozen)
    {
        d.die.isFrozen = d.sleep = frozen;
        // A kinematic body is not moved by collisions or impulses.
        d.die.rigidbody.isKinematic = frozen;
    }

    public void resizeDice()
    {
        foreach (RollingDie d in diceList.Values) d.die.transform.localScale = Vector3.one * demo.dieSize;
    }

    // colour names are those of Unity's Color; another name gives white
    public void recolorDie(string name, string colour)
    {
        // The lookup is case-sensitive: "red" finds Color.red, but "Red" gives white.
        PropertyInfo p = typeof(Color).GetProperty(colour, BindingFlags.Public | BindingFlags.Static);
        diceList[name].die.renderer.material.color = p == null ? Color.white : (Color)p.GetValue(null, null);
        diceList[name].color = colour;
    }

    public void recolorDiceOnTable(int t, string colour)
    {
        onTable(t).ForEach(d => recolorDie(d.die.name, colour));
    }

    // nothing enters remove mode, so leaving it only enables the table's dice again
    public void unsetRemoveMode(int t)
    {
        enableDice(t);
    }
}
