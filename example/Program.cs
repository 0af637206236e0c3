using System;
using System.Collections.Generic;
using System.Reflection;
using plyBloxKit;
using plyCommon;
using UnityEngine;

/// <summary>
/// Does what Unity and its editor do for a small scene: the editor saves the blocks of two states,
/// Unity loads them into a plyBlox when its GameObject is activated and runs it frame by frame.
/// The blocks' Debug messages are printed as they arrive on the console.
/// </summary>
static class Program
{
    static void Main()
    {
        Application.logMessageReceived += (message, stackTrace, type) => Console.WriteLine(message);

        // On Start: make the "inventory" list, add two items and print its length.
        plyEvent onStart = Event("On Start",
            new List_Create_plyBlock { name = Text("inventory") },
            new List_AddVal_plyBlock { name = Text("inventory"), val = Text("sword") },
            new List_AddVal_plyBlock { name = Text("inventory"), val = Text("shield") },
            new Debug_plyBlock { label = "Items: ", val = new List_Len_plyBlock { name = Text("inventory") } });
        // On Update: print the local variable hp every frame.
        plyEvent onUpdate = Event("On Update",
            new Debug_plyBlock { label = "hp = ", val = new GetLocalVar_asInt_plyBlock { varName = "hp" } });
        // The second state greets when it is entered.
        plyEvent onEnter = Event("On State Enter",
            new Debug_plyBlock { val = Text("Entered the Alert state") });

        GameObject hero = new GameObject("Hero");
        hero.SetActive(false);
        plyBlox blox = hero.AddComponent<plyBlox>();
        blox.states.Add(State("Idle", onStart, onUpdate));
        blox.states.Add(State("Alert", onEnter));
        plyVar hp = new plyVar();
        hp.name = "hp";
        hp.SetValue(10);
        blox.vars.Add(hp);

        hero.SetActive(true);
        for (int frame = 0; frame < 4; frame++) Engine.StepFrame();
        blox.SetState("Alert");
        for (int frame = 0; frame < 2; frame++) Engine.StepFrame();
    }

    static String_Value Text(string value)
    {
        return new String_Value { value = value };
    }

    /// <summary>
    /// An event with its blocks chained in order; its block list holds them and the blocks in
    /// their fields, as the editor keeps it.
    /// </summary>
    static plyEvent Event(string name, params plyBlock[] chain)
    {
        plyEvent ev = new plyEvent { name = name, uniqueIdent = name, firstBlock = chain[0] };
        for (int i = 0; i < chain.Length; i++)
        {
            if (i > 0) chain[i].prev = chain[i - 1];
            if (i + 1 < chain.Length) chain[i].next = chain[i + 1];
            Collect(ev.blocks, chain[i]);
        }
        return ev;
    }

    static void Collect(List<plyBlock> blocks, plyBlock block)
    {
        blocks.Add(block);
        foreach (FieldInfo f in Fields(block.GetType()).Keys)
        {
            if (f.GetValue(block) is plyBlock) Collect(blocks, (plyBlock)f.GetValue(block));
        }
    }

    /// <summary>
    /// The editor's save: each block type's plyBlock attribute and plyBlockField fields go with
    /// the events into plyBloxData.Serialize.
    /// </summary>
    static plyState State(string name, params plyEvent[] events)
    {
        Dictionary<Type, plyBloxData.BlockTypeData> types = new Dictionary<Type, plyBloxData.BlockTypeData>();
        foreach (plyEvent ev in events)
        {
            foreach (plyBlock block in ev.blocks)
            {
                Type t = block.GetType();
                types[t] = new plyBloxData.BlockTypeData { type = t, nfo = t.GetCustomAttribute<plyBlockAttribute>(false), fields = Fields(t) };
            }
        }
        plyState state = new plyState { name = name };
        state.data.Serialize(new List<plyEvent>(events), types);
        return state;
    }

    static Dictionary<FieldInfo, plyBlockFieldAttribute> Fields(Type t)
    {
        Dictionary<FieldInfo, plyBlockFieldAttribute> fields = new Dictionary<FieldInfo, plyBlockFieldAttribute>();
        foreach (FieldInfo f in plyReflectionUtil.GetPublicFields(t))
        {
            plyBlockFieldAttribute attr = f.GetCustomAttribute<plyBlockFieldAttribute>();
            if (attr != null) fields.Add(f, attr);
        }
        return fields;
    }
}
