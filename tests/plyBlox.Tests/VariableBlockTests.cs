/*
 * Tests the variable getter blocks for global, local, temp and metaData values by checking what
 * each block returns and what errors it writes to the scene log. Get builds a block by reflection.
 * Load puts each block at the head of its own start event and loads the blox without running a
 * frame. Loaded gets the blocks back in the same order, and AssertValues evaluates them against
 * expected values. Each test loads first, then sets the variables, then runs frames, so a block
 * must find its value when it runs, not when it loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using plyBloxKit;
using UnityEngine;
using Xunit;
using static plyBloxKit.Tests.Scene;

namespace plyBloxKit.Tests
{
    public class VariableBlockTests
    {
        /// <summary>
        /// A game's own object that carries metaData.
        /// </summary>
        class Bag : plyMetaDataInterface
        {
            /// <summary>
            /// Keyed by metaData name, so calling Put again with the same name replaces the earlier
            /// entry.
            /// </summary>
            readonly Dictionary<string, plyMetaData> data = new Dictionary<string, plyMetaData>();

            /// <summary>
            /// Returns the same Bag so that Put calls can be chained when a test builds its data.
            /// </summary>
            public Bag Put(string name, object value)
            {
                plyMetaData entry = new plyMetaData { name = name };
                entry.SetValue(value);
                data[name] = entry;
                return this;
            }

            public plyMetaData GetMetaData(string name)
            {
                plyMetaData entry;
                // An unknown name gives null; the MetaDefined test below expects false for such a
                // name.
                return data.TryGetValue(name, out entry) ? entry : null;
            }

            /// <summary>
            /// Hands out the live dictionary itself, not a snapshot.
            /// </summary>
            public Dictionary<string, plyMetaData> AllMetaData() { return data; }
        }

        /// <summary>
        /// A getter block of the type with its name and, when given, its target field set.
        /// </summary>
        static plyValue_Block Get(Type type, string varName, plyBlock target = null)
        {
            // Each type passed here must have a public parameterless constructor and a public
            // field named varName, which the next line sets by reflection.
            plyValue_Block block = (plyValue_Block)Activator.CreateInstance(type);
            type.GetField("varName").SetValue(block, varName);
            // When no target is given, the field keeps whatever default the block type sets; the
            // metaData test relies on this to build a block with no target.
            if (target != null) type.GetField("target").SetValue(block, target);
            return block;
        }

        /// <summary>
        /// Each block in a start event of its own, so that one failing block does not stop the
        /// others. The blox is loaded (Awake) but no frame is run yet.
        /// </summary>
        static plyBlox Load(Scene scene, string name, IEnumerable<plyValue_Block> blocks)
        {
            // Each block gets its own "On Start" event, so every error log line names the path
            // [name/Main/On Start].
            plyBlox blox = scene.Blox(name, Editor.State("Main", blocks.Select(b => Editor.Event("On Start", b)).ToArray()));
            return scene.Run(blox, 0);
        }

        static plyValue_Block[] Loaded(plyBlox blox)
        {
            // Events are read in the order they were created, which matches the order of the
            // blocks passed to Load, so index i lines up with expected[i].
            return blox.CurrentState.Events(blox).Select(e => (plyValue_Block)e.firstBlock).ToArray();
        }

        static void AssertValues(object[] expected, plyValue_Block[] loaded)
        {
            Assert.Equal(expected.Length, loaded.Length);
            // Assert.Equal compares boxed values with Equals, so a getter must return the exact
            // type expected, for example 3f and not 3.
            for (int i = 0; i < expected.Length; i++) Assert.Equal(expected[i], loaded[i].RunAndGetValue());
        }

        [Fact]
        public void GlobalGettersReadTheSharedVariables()
        {
            using (Scene scene = new Scene())
            {
                GameObject home = scene.Object("Home");
                plyBlox friend = scene.Blox("Friend");
                AnimationClip clip = new AnimationClip { name = "jump" };
                List<int> scores = new List<int> { 3, 1 };
                // Each row gives the value stored and the value the getter should read back; the
                // float row stores int 3 and expects 3f, so the getter converts it.
                var rows = new (Type getter, object value, object expected)[]
                {
                    (typeof(GetGlobalVar_asBool_plyBlock), true, true),
                    (typeof(GetGlobalVar_asColor_plyBlock), new Color(1, 0, 0, 1), new Color(1, 0, 0, 1)),
                    (typeof(GetGlobalVar_asComponent_plyBlock), home.transform, home.transform),
                    (typeof(GetGlobalVar_asFloat_plyBlock), 3, 3f),
                    (typeof(GetGlobalVar_asGameObject_plyBlock), home, home),
                    (typeof(GetGlobalVar_asInt_plyBlock), 12, 12),
                    (typeof(GetGlobalVar_asRect_plyBlock), new Rect(0, 1, 2, 3), new Rect(0, 1, 2, 3)),
                    (typeof(GetGlobalVar_asString_plyBlock), "north", "north"),
                    (typeof(GetGlobalVar_asUnityObject_plyBlock), clip, clip),
                    (typeof(GetGlobalVar_asVector2_plyBlock), new Vector2(4, 5), new Vector2(4, 5)),
                    (typeof(GetGlobalVar_asVector3_plyBlock), new Vector3(4, 5, 6), new Vector3(4, 5, 6)),
                    (typeof(GetGlobalVar_asBlox_plyBlock), friend, friend),
                    (typeof(GetGlobalVar_asSystemObject_plyBlock), scores, scores),
                };
                // Row i reads the global named "vbt.g" + i, so the names run from vbt.g0 to
                // vbt.g12.
                List<plyValue_Block> blocks = rows.Select((r, i) => Get(r.getter, "vbt.g" + i)).ToList();
                // Reads a global that is never set; expected to give 0 and log "could not be
                // found".
                blocks.Add(Get(typeof(GetGlobalVar_asInt_plyBlock), "vbt.gMissing"));
                // vbt.g5 holds int 12 from the Int row; reading it as a Color should give
                // Color.black and log a conversion error.
                blocks.Add(Get(typeof(GetGlobalVar_asColor_plyBlock), "vbt.g5"));
                blocks.Add(Get(typeof(GlobalVarDefined_plyBlock), "vbt.g5"));
                blocks.Add(Get(typeof(GlobalVarDefined_plyBlock), "vbt.gMissing"));
                plyBlox blox = Load(scene, "Globals", blocks);
                // Globals are set only after Load, so the blocks cannot have cached any value
                // while loading.
                for (int i = 0; i < rows.Length; i++) blox.SetGlobalVarValue("vbt.g" + i, rows[i].value);
                scene.Frames(2);

                // The four appended values match the four extra blocks in the order they were
                // added: missing int, bad colour, defined, not defined.
                object[] expected = rows.Select(r => r.expected).Concat(new object[] { 0, Color.black, true, false }).ToArray();
                AssertValues(expected, Loaded(blox));
                Assert.Contains("Error: [Variables/Global Variables/Get Global Int] in [Globals/Main/On Start]: The variable could not be found [vbt.gMissing]", scene.Log);
                Assert.Contains("Error: [Variables/Global Variables/Get Global Color] in [Globals/Main/On Start]: The variable value can't be converted [vbt.g5] [Int]", scene.Log);
                // Exactly two errors are expected, so the GlobalVarDefined blocks must not log
                // anything for a missing name.
                Assert.Equal(2, scene.Log.Count);
            }
        }

        [Fact]
        public void LocalGettersReadTheirOwnBloxOrTheTargetOne()
        {
            using (Scene scene = new Scene())
            {
                GameObject a = scene.Object("A"), b = scene.Object("B");
                // Other is loaded first, so its locals can be set. Red and Blue are only values
                // stored in variables and are never run.
                plyBlox other = scene.Run(scene.Blox("Other"), 0), red = scene.Blox("Red"), blue = scene.Blox("Blue");
                AnimationClip walk = new AnimationClip { name = "walk" }, run = new AnimationClip { name = "run" };
                object listA = new List<string> { "a" }, listB = new List<string> { "b" };
                var rows = new (Type getter, object self, object other)[]
                {
                    (typeof(GetLocalVar_asGameObject_plyBlock), a, b),
                    (typeof(GetLocalVar_asComponent_plyBlock), a.transform, b.transform),
                    (typeof(GetLocalVar_asFloat_plyBlock), 1.5f, -2f),
                    (typeof(GetLocalVar_asBool_plyBlock), true, false),
                    (typeof(GetLocalVar_asInt_plyBlock), 1, 2),
                    (typeof(GetLocalVar_asColor_plyBlock), Color.white, new Color(0, 1, 0, 1)),
                    (typeof(GetLocalVar_asRect_plyBlock), new Rect(1, 1, 1, 1), new Rect(2, 2, 2, 2)),
                    (typeof(GetLocalVar_asString_plyBlock), "mine", "theirs"),
                    (typeof(GetLocalVar_asUnityObject_plyBlock), walk, run),
                    (typeof(GetLocalVar_asVector2_plyBlock), new Vector2(1, 1), new Vector2(2, 2)),
                    (typeof(GetLocalVar_asVector3_plyBlock), new Vector3(1, 1, 1), new Vector3(2, 2, 2)),
                    (typeof(GetLocalVar_asBlox_plyBlock), red, blue),
                    (typeof(GetLocalVar_asSystemObject_plyBlock), listA, listB),
                };
                List<plyValue_Block> blocks = new List<plyValue_Block>();
                for (int i = 0; i < rows.Length; i++)
                {
                    blocks.Add(Get(rows[i].getter, "v" + i));
                    // Each row adds two blocks: one reads the blox's own variable and the next
                    // reads Other through a plyBlox_Value target. Expected values therefore
                    // alternate self, other.
                    blocks.Add(Get(rows[i].getter, "v" + i, new plyBlox_Value { value = other }));
                }
                blocks.Add(Get(typeof(LocalVarDefined_plyBlock), "v0"));
                blocks.Add(Get(typeof(LocalVarDefined_plyBlock), "v0", new plyBlox_Value { value = other }));
                blocks.Add(Get(typeof(LocalVarDefined_plyBlock), "nope", new plyBlox_Value { value = other }));
                // A plyBlox_Value with no blox set should give 0 and log "The Target is invalid".
                blocks.Add(Get(typeof(GetLocalVar_asInt_plyBlock), "v4", new plyBlox_Value()));
                plyBlox self = Load(scene, "Self", blocks);
                for (int i = 0; i < rows.Length; i++)
                {
                    self.SetLocalVarValue("v" + i, rows[i].self);
                    other.SetLocalVarValue("v" + i, rows[i].other);
                }
                scene.Frames(2);

                // SelectMany builds the alternating self/other order, followed by the results of
                // the four extra blocks.
                object[] expected = rows.SelectMany(r => new[] { r.self, r.other }).Concat(new object[] { true, true, false, 0 }).ToArray();
                AssertValues(expected, Loaded(self));
                Assert.Equal(new[] { "Error: [Variables/Local Variables/Get Local Int] in [Self/Main/On Start]: The Target is invalid [v4]" }, scene.Log);
            }
        }

        [Fact]
        public void TempGettersReadTheVariablesOfTheRunningEvent()
        {
            using (Scene scene = new Scene())
            {
                GameObject hit = scene.Object("Hit");
                AnimationClip clip = new AnimationClip { name = "hurt" };
                // Some rows need a conversion: 1 becomes true, a Transform gives its GameObject,
                // 42 becomes "42", and Vector2(3, 4) becomes Vector3(3, 4, 0).
                var rows = new (Type getter, object value, object expected)[]
                {
                    (typeof(GetTempVar_asColor_plyBlock), new Color(0, 0, 1, 1), new Color(0, 0, 1, 1)),
                    (typeof(GetTempVar_asBool_plyBlock), 1, true),
                    (typeof(GetTempVar_asComponent_plyBlock), hit.transform, hit.transform),
                    (typeof(GetTempVar_asFloat_plyBlock), 0.25f, 0.25f),
                    (typeof(GetTempVar_asGameObject_plyBlock), hit.transform, hit),
                    (typeof(GetTempVar_asInt_plyBlock), 9, 9),
                    (typeof(GetTempVar_asRect_plyBlock), new Rect(5, 5, 1, 1), new Rect(5, 5, 1, 1)),
                    (typeof(GetTempVar_asString_plyBlock), 42, "42"),
                    (typeof(GetTempVar_asUnityObject_plyBlock), clip, clip),
                    (typeof(GetTempVar_asVector2_plyBlock), new Vector2(3, 4), new Vector2(3, 4)),
                    (typeof(GetTempVar_asVector3_plyBlock), new Vector2(3, 4), new Vector3(3, 4, 0)),
                };
                // All temp getters share one chain in the "Hit" event, because temp variables
                // belong to that event. The missing-variable block is placed last, since a failing
                // block can stop the blocks after it.
                List<plyBlock> chain = rows.Select((r, i) => (plyBlock)Get(r.getter, "t" + i)).ToList();
                chain.Add(Get(typeof(GetTempVar_asInt_plyBlock), "tMissing"));
                plyBlox blox = scene.Run(scene.Blox("Temps", Editor.State("Main", Editor.Event("Hit", chain.ToArray()))), 0);
                plyEvent hitEvent = blox.GetEvent("Hit");
                // Temp values are set on the event object before RunEvent runs it.
                for (int i = 0; i < rows.Length; i++) hitEvent.SetTempVarValue("t" + i, rows[i].value);
                blox.RunEvent("Hit");

                Assert.Equal(new[] { "Error: [Variables/Temp Variables/Get Temp Int] in [Temps/Main/Hit]: The variable could not be found [tMissing]" }, scene.Log);
                // Blocks are evaluated again after the run, so the temp values must still be held
                // on the event. The blocks sit at the same indices as the rows.
                for (int i = 0; i < rows.Length; i++) Assert.Equal(rows[i].expected, ((plyValue_Block)hitEvent.blocks[i]).RunAndGetValue());
            }
        }

        [Fact]
        public void MetaDataGettersReadTheTargetObject()
        {
            using (Scene scene = new Scene())
            {
                GameObject home = scene.Object("Home");
                AnimationClip clip = new AnimationClip { name = "idle" };
                // The stored types differ from the getters on purpose: "weight" is int 2, read as
                // Float, so 2f is expected; "level" is 3.9f, read as Int, so 3 is expected, which
                // means truncation rather than rounding.
                Bag bag = new Bag().Put("alive", true).Put("tint", new Color(0.2f, 0.4f, 0.6f, 1)).Put("weight", 2).Put("level", 3.9f)
                    .Put("hand", home.transform).Put("home", home.transform).Put("clip", clip);
                var rows = new (plyValue_Block block, object expected)[]
                {
                    (Get(typeof(GetMeta_asBool_plyBlock), "alive", Local("bag")), true),
                    (Get(typeof(GetMeta_asColor_plyBlock), "tint", Local("bag")), new Color(0.2f, 0.4f, 0.6f, 1)),
                    (Get(typeof(GetMeta_asFloat_plyBlock), "weight", Local("bag")), 2f),
                    (Get(typeof(GetMeta_asInt_plyBlock), "level", Local("bag")), 3),
                    (Get(typeof(GetMeta_asComponent_plyBlock), "hand", Local("bag")), home.transform),
                    (Get(typeof(GetMeta_asGameObject_plyBlock), "home", Local("bag")), home),
                    (Get(typeof(GetMeta_asUnityObject_plyBlock), "clip", Local("bag")), clip),
                    (Get(typeof(MetaDefined_plyBlock), "level", Local("bag")), true),
                    (Get(typeof(MetaDefined_plyBlock), "nope", Local("bag")), false),
                    (Get(typeof(GetMeta_asInt_plyBlock), "level", Local("notBag")), 0),
                };
                // These two blocks must be rejected while loading: one has no target and the other
                // has an empty name.
                plyValue_Block noTarget = Get(typeof(GetMeta_asFloat_plyBlock), "weight");
                plyValue_Block noName = Get(typeof(GetMeta_asBool_plyBlock), "", Local("bag"));
                plyBlox blox = Load(scene, "Meta", rows.Select(r => r.block).Concat(new[] { noTarget, noName }));
                plyValue_Block[] loaded = Loaded(blox);
                // The invalid blocks come right after the rows, at indices rows.Length and
                // rows.Length + 1.
                Assert.False(loaded[rows.Length].blockIsValid);
                Assert.False(loaded[rows.Length + 1].blockIsValid);
                Assert.Contains("Error: [Variables/metaData/Get Float] in [Meta/Main/On Start]: The name and target must be set.", scene.Log);
                Assert.Contains("Error: [Variables/metaData/Get Bool] in [Meta/Main/On Start]: The name and target must be set.", scene.Log);

                // Locals are set after the load-time checks; only the run-time lookups depend on
                // them.
                blox.SetLocalVarValue("bag", bag);
                blox.SetLocalVarValue("notBag", "a plain string");
                scene.Frames(2);

                // Take skips the two invalid blocks, so they are never evaluated.
                AssertValues(rows.Select(r => r.expected).ToArray(), loaded.Take(rows.Length).ToArray());
                Assert.Contains("Error: [Variables/metaData/Get Int] in [Meta/Main/On Start]: The Target is invalid", scene.Log);
                // Three errors in total: the two load-time errors and the one invalid target
                // during the run.
                Assert.Equal(3, scene.Log.Count);
            }
        }
    }
}
