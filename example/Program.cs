using System;
using plyBloxKit;
using UnityEngine;

/// <summary>
/// Does what Unity and its editor do for a small scene: the editor (Editor.cs) saves the blocks of two
/// states, Unity loads them into a plyBlox when its GameObject is activated and runs it frame by frame.
/// The blocks' Debug messages are printed as they arrive on the console.
/// </summary>
static class Program
{
    static void Main()
    {
        Application.logMessageReceived += (message, stackTrace, type) => Console.WriteLine(message);

        // On Start: make the "inventory" list, add two items and print its length.
        plyEvent onStart = Editor.Event("On Start",
            new List_Create_plyBlock { name = Text("inventory") },
            new List_AddVal_plyBlock { name = Text("inventory"), val = Text("sword") },
            new List_AddVal_plyBlock { name = Text("inventory"), val = Text("shield") },
            new Debug_plyBlock { label = "Items: ", val = new List_Len_plyBlock { name = Text("inventory") } });
        // On Update: print the local variable hp every frame.
        plyEvent onUpdate = Editor.Event("On Update",
            new Debug_plyBlock { label = "hp = ", val = new GetLocalVar_asInt_plyBlock { varName = "hp" } });
        // The second state greets when it is entered.
        plyEvent onEnter = Editor.Event("On State Enter",
            new Debug_plyBlock { val = Text("Entered the Alert state") });

        GameObject hero = new GameObject("Hero");
        hero.SetActive(false);
        plyBlox blox = hero.AddComponent<plyBlox>();
        blox.states.Add(Editor.State("Idle", onStart, onUpdate));
        blox.states.Add(Editor.State("Alert", onEnter));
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
}
