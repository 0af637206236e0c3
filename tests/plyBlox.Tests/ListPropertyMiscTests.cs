/*
 * Runs the object property, list and miscellaneous blocks through events of a running blox and
 * checks their results and the error lines in scene.Log. Property blocks follow a dotted path from
 * a target value and may cache that target. List blocks act on named lists on this blox or on
 * another one. The misc test covers comment containers, Debug output, break, Deg2Rad and switching
 * language. It restores the shared Languages instance afterwards.
 */
using System;
using System.Collections.Generic;
using plyBloxKit;
using plyCommon;
using UnityEngine;
using Xunit;
using static plyBloxKit.Tests.Scene;

namespace plyBloxKit.Tests
{
    public class ListPropertyMiscTests
    {
        /// <summary>
        /// A plain object of the game's own, reached through a local variable.
        /// </summary>
        public class Crate
        {
            public int Count { get; set; }
            public string Label { get; set; } = "";
        }

        /// <summary>
        /// Builds a getter with ObjectPropertyData(true); the setter helper below passes false.
        /// cache sets cacheTarget.
        /// </summary>
        static GetObjPropertyValue GetProp(plyValue_Block target, string path, bool cache = false)
        {
            return new GetObjPropertyValue { target = target, propertyData = new ObjectPropertyData(true) { propertyPath = path }, cacheTarget = cache };
        }

        static SetObjPropertyValue SetProp(plyValue_Block target, string path, plyValue_Block value, bool cache = false)
        {
            return new SetObjPropertyValue { target = target, propertyData = new ObjectPropertyData(false) { propertyPath = path }, value = value, cacheTarget = cache };
        }

        [Fact]
        public void PropertyBlocksGetAndSetAlongThePath()
        {
            using (Scene scene = new Scene())
            {
                GameObject box = scene.Object("Box");
                Crate first = new Crate(), second = new Crate();
                // The Float value 4 is written into the int Count; the test shows first.Count
                // becomes 4.
                plyBlox blox = scene.Blox("Props", Editor.State("Main",
                    Editor.Event("Use",
                        SetProp(new GameObject_Value { value = box }, "Transform.position", new Vector3_Value { value = new Vector3(1, 2, 3) }),
                        SetProp(Local("crate"), "Count", new Float_Value { value = 4f }, true),
                        SetProp(Local("crate"), "Label", Text("fragile")),
                        GetProp(new GameObject_Value { value = box }, "Transform.position"),
                        GetProp(Local("crate"), "Label", true),
                        GetProp(Local("crate"), "Label")),
                    Editor.Event("BadGet", GetProp(new GameObject_Value { value = box }, "Transform.nothing")),
                    Editor.Event("BadSet", SetProp(Local("crate"), "Nothing.at.all", Text("x"))),
                    Editor.Event("NoValue", SetProp(Local("crate"), "Count", null))));
                // Before any event has run, starting the blox already logs one error, for the
                // setter that has no value; nothing else is logged.
                scene.Run(blox, 0);
                Assert.Equal(new[] { "Error: [Common/Object/Set Property Value] in [Props/Main/NoValue]: The target and value must be set." }, scene.Log);
                scene.Log.Clear();
                // The same Use event runs twice, with the crate variable pointing at first and
                // then at second.
                blox.SetLocalVarValue("crate", first);
                blox.RunEvent("Use");
                blox.SetLocalVarValue("crate", second);
                blox.RunEvent("Use");

                Assert.Equal(new Vector3(1, 2, 3), box.transform.position);
                Assert.Equal(new Vector3(1, 2, 3), Scene.Block<GetObjPropertyValue>(blox, 0).RunAndGetValue());
                // The cached Set and Get stay on the first crate; the others follow the variable.
                Assert.Equal(4, first.Count);
                // The cached setter kept first as its target, so second's Count is never written.
                Assert.Equal(0, second.Count);
                // The uncached setter followed the variable to second.
                Assert.Equal("fragile", second.Label);
                second.Label = "second";
                first.Label = "first";
                // Block index 1 is the cached Label getter, and index 2 is the uncached one.
                Assert.Equal("first", Scene.Block<GetObjPropertyValue>(blox, 1).RunAndGetValue());
                Assert.Equal("second", Scene.Block<GetObjPropertyValue>(blox, 2).RunAndGetValue());
                Assert.Empty(scene.Log);

                // Running NoValue now adds no line, so its error was logged only once, at start;
                // the bad paths log generic get and set errors.
                blox.RunEvent("BadGet");
                blox.RunEvent("BadSet");
                blox.RunEvent("NoValue");
                Assert.Equal(new[]
                {
                    "Error: [Common/Object/Get Property Value] in [Props/Main/BadGet]: Error while trying to get value.",
                    "Error: [Common/Object/Set Property Value] in [Props/Main/BadSet]: Error while trying to set value.",
                }, scene.Log);
            }
        }

        [Fact]
        public void ListBlocksCreateFillAndReadNamedLists()
        {
            using (Scene scene = new Scene())
            {
                plyBlox other = scene.Blox("Other");
                plyBlox blox = scene.Blox("Lists", Editor.State("Main",
                    Editor.Event("On Start",
                        new List_Create_plyBlock { name = Text("bag"), saveIn = new plyVar_Value { value = new plyVar { name = "bagRef" } } },
                        new List_AddVal_plyBlock { name = Text("bag"), val = new Int_Value { value = 3 } },
                        new List_AddVal_plyBlock { name = Text("bag"), val = Text("two") },
                        new List_AddVal_plyBlock { name = Text("loot"), val = new Vector2_Value { value = new Vector2(1, 2) }, target = new plyBlox_Value { value = other } }),
                    Editor.Event("Read",
                        new List_Get_plyBlock { name = Text("bag") },
                        new List_GetVal_plyBlock { name = Text("bag"), idx = new Int_Value { value = 1 } },
                        new List_Len_plyBlock { name = Text("bag") },
                        new List_Len_plyBlock { name = Text("loot"), target = new plyBlox_Value { value = other } }),
                    Editor.Event("BadIndex", new List_GetVal_plyBlock { name = Text("bag"), idx = new Int_Value { value = 5 } }),
                    Editor.Event("NoList", new List_Len_plyBlock { name = Text("nothing") })));
                // The global variable bagRef exists before the run, and List_Create's saveIn
                // stores the new list into it.
                blox.SetGlobalVarValue("bagRef", 0);
                scene.Run(blox, 2);
                blox.RunEvent("Read");

                List<object> bag = blox.GetList("bag");
                Assert.Equal(new object[] { 3, "two" }, bag);
                // Giving a target writes to, and reads from, the other blox's list instead of this
                // one's.
                Assert.Equal(new object[] { new Vector2(1, 2) }, other.GetList("loot"));
                // The stored value is the very list object, not a copy.
                Assert.Same(bag, blox.GetGlobalVarValue("bagRef"));
                Assert.Same(bag, Scene.Block<List_Get_plyBlock>(blox).RunAndGetValue());
                Assert.Equal("two", Scene.Block<List_GetVal_plyBlock>(blox, 0).RunAndGetValue());
                Assert.Equal(2, Scene.Block<List_Len_plyBlock>(blox, 0).RunAndGetInt());
                Assert.Equal(1, Scene.Block<List_Len_plyBlock>(blox, 1).RunAndGetInt());
                Assert.Empty(scene.Log);

                blox.RunEvent("BadIndex");
                blox.RunEvent("NoList");
                // A bad index makes the block return null, and a missing list makes it return -1.
                Assert.Null(Scene.Block<List_GetVal_plyBlock>(blox, 1).RunAndGetValue());
                Assert.Equal(-1, Scene.Block<List_Len_plyBlock>(blox, 2).RunAndGetInt());
                // Each failure logs the blox helper's error first and then the block's own error.
                Assert.Equal(new[]
                {
                    "Error: [GetFromList] Index is invalid, it must be 0..1 but is: 5",
                    "Error: [Common/List/Get from List] in [Lists/Main/BadIndex]: Failed to get value from List.",
                    "Error: [ListLength] List does not exist: nothing",
                    "Error: [Common/List/List Length] in [Lists/Main/NoList]: The List could not be found.",
                }, scene.Log);
            }
        }

        [Fact]
        public void MiscBlocksCommentDebugBreakDeg2RadAndSetLanguage()
        {
            using (Scene scene = new Scene())
            {
                // Languages.Instance is shared state, so the try and finally put its list and
                // active language back.
                Languages languages = Languages.Instance;
                string before = languages.activeLanguage;
                languages.languages.Add("Elvish");
                try
                {
                    plyBlox blox = scene.Blox("Misc", Editor.State("Main",
                        Editor.Event("On Start",
                            new Comment2_plyBlock { text = "just a note" },
                            Editor.Children(new Comment_plyBlock(), Say("inside"), new BreakLoop_plyBlock(), Say("after break")),
                            new Debug_plyBlock { label = "HP: ", val = new Int_Value { value = 5 } },
                            Show(new Vector2_Value { value = new Vector2(1, 2) }),
                            new Debug_plyBlock(),
                            new SetLang_plyBlock { lang = new LangNameData { name = "Elvish" } }),
                        Editor.Event("Leave", Say("leaving"), new BreakLoop_plyBlock(), Say("never")),
                        Editor.Event("Unknown", new SetLang_plyBlock { lang = new LangNameData { name = "Klingon" } }),
                        Editor.Event("Angle", new Mathf_Deg2Rad_plyBlock { a = new Float_Value { value = 180f } })));
                    scene.Run(blox, 2);
                    // Comment2 logs nothing. The break ends only the container, so the Debug
                    // blocks after it still log. Vector2 prints with two decimals, and a Debug
                    // block with no value prints -null-.
                    Assert.Equal(new[] { "Log: inside", "Log: HP: 5", "Log: (1.00, 2.00)", "Log: -null-" }, scene.Log);
                    Assert.Equal("Elvish", languages.activeLanguage);

                    // Running an event directly returns the break.
                    Assert.Equal(BlockReturn.Break, blox.GetEvent("Leave").Run());
                    blox.RunEvent("Unknown");
                    Assert.Equal("Elvish", languages.activeLanguage);
                    // An unknown language keeps the active one and logs an error; the range skips
                    // the four start-up lines.
                    Assert.Equal(new[] { "Log: leaving", "Error: The language is not known: Klingon" }, scene.Log.GetRange(4, scene.Log.Count - 4));

                    blox.RunEvent("Angle");
                    // 180 degrees converts to pi, checked to five decimal places.
                    Assert.Equal((float)Math.PI, Scene.Block<Mathf_Deg2Rad_plyBlock>(blox).RunAndGetFloat(), 5);
                }
                finally
                {
                    languages.languages.Remove("Elvish");
                    languages.activeLanguage = before;
                }
            }
        }
    }
}
