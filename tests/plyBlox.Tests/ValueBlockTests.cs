/*
 * Checks that plain value blocks hand back what was saved in them and that conversion blocks
 * either convert their input or fall back, mark themselves invalid and log one error. StartWith
 * saves the blocks into a blox's start event, runs it and returns the blocks as loaded; the tests
 * then call those loaded blocks directly. As<T> plugs an input into a conversion block's val
 * field, and Typed calls a block's own type-specific getter. Each test is a table of blocks with
 * expected results checked row by row.
 */
using System;
using System.Linq;
using System.Reflection;
using plyBloxKit;
using UnityEngine;
using Xunit;
using static plyBloxKit.Tests.Scene;

namespace plyBloxKit.Tests
{
    public class ValueBlockTests
    {
        /// <summary>
        /// Saves the value blocks in a start event, in a chain of their own or each shown by a
        /// Debug block, runs the blox's start and gives back the loaded blocks in the same order.
        /// </summary>
        static plyValue_Block[] StartWith(Scene scene, string name, plyValue_Block[] values, bool shown)
        {
            // When shown, Show wraps each value in a Debug block, so each loaded value is reached
            // through that block's val; otherwise the values form the chain and are found by
            // position.
            plyBlock[] chain = shown ? values.Select(Show).ToArray() : values;
            plyBlox blox = scene.Blox(name, Editor.State("Main", Editor.Event("On Start", chain)));
            scene.Run(blox, 2);
            // Both paths keep input order, so loaded[i] corresponds to values[i].
            return values.Select((v, i) => shown ? Scene.Block<Debug_plyBlock>(blox, i).val : (plyValue_Block)blox.GetEvent("On Start").blocks[i]).ToArray();
        }

        /// <summary>
        /// Sets the public field val by reflection, so T must declare one;
        /// As&lt;AsInt_plyBlock&gt;(Float 2.75) gives a block that converts that float.
        /// </summary>
        static T As<T>(plyValue_Block source) where T : plyValue_Block, new()
        {
            T block = new T();
            typeof(T).GetField("val").SetValue(block, source);
            return block;
        }

        /// <summary>
        /// The block's own typed getter, such as RunAndGetBool or RunAndGetSpace.
        /// </summary>
        static object Typed(plyValue_Block block)
        {
            // Skips the shared RunAndGetValue and takes the first other RunAndGet method found on
            // the type.
            MethodInfo getter = block.GetType().GetMethods().First(m => m.Name.StartsWith("RunAndGet") && m.Name != "RunAndGetValue");
            object typed = getter.Invoke(block, null);
            // A plyVar result is unwrapped so it compares with the stored value, e.g. 7 for hp.
            return typed is plyVar ? ((plyVar)typed).GetValue() : typed;
        }

        [Fact]
        public void ValueBlocksReturnWhatWasSavedInThem()
        {
            using (Scene scene = new Scene())
            {
                GameObject crate = scene.Object("Crate");
                plyBlox other = scene.Blox("Other");
                AnimationClip clip = new AnimationClip { name = "walk" };
                plyVar hp = new plyVar { name = "hp" };
                hp.SetValue(7);
                // Each row pairs a block with the value both getters must return; the last four
                // are left empty and expect null.
                var rows = new (plyValue_Block block, object expected)[]
                {
                    (new Bool_Value { value = true }, true),
                    (new Int_Value { value = -42 }, -42),
                    (new Float_Value { value = 2.5f }, 2.5f),
                    (new String_Value { value = "Hello" }, "Hello"),
                    (new Color_Value { value = new Color(0.1f, 0.2f, 0.3f, 0.4f) }, new Color(0.1f, 0.2f, 0.3f, 0.4f)),
                    (new Rect_Value { value = new Rect(1, 2, 3, 4) }, new Rect(1, 2, 3, 4)),
                    (new Vector2_Value { value = new Vector2(5, 6) }, new Vector2(5, 6)),
                    (new Vector3_Value { value = new Vector3(7, 8, 9) }, new Vector3(7, 8, 9)),
                    (new GameObject_Value { value = crate }, crate),
                    (new Component_Value { value = crate.transform }, crate.transform),
                    (new UnityObject_Value { value = clip }, clip),
                    (new plyBlox_Value { value = other }, other),
                    (new plyVar_Value { value = hp }, 7),
                    (new SpaceEnum_Value { value = Space.World }, Space.World),
                    (new SystemObject_Value(), null),
                    (new GameObject_Value(), null),
                    (new UnityObject_Value(), null),
                    (new plyVar_Value(), null),
                };
                plyValue_Block[] loaded = StartWith(scene, "Values", rows.Select(r => r.block).ToArray(), false);

                for (int i = 0; i < rows.Length; i++)
                {
                    Assert.IsType(rows[i].block.GetType(), loaded[i]);
                    bool emptyVar = loaded[i] is plyVar_Value && rows[i].expected == null;
                    // An empty plyVar block has no value to give (its RunAndGetValue says it throws).
                    if (!emptyVar) Assert.Equal(rows[i].expected, loaded[i].RunAndGetValue());
                    Assert.Equal(rows[i].expected, Typed(loaded[i]));
                    // Empty blocks show as an empty string.
                    if (rows[i].expected == null) Assert.Equal("", loaded[i].ToString());
                }
                // Row 12, the hp block, also gives back the variable itself.
                Assert.Equal("hp", ((plyVar_Value)loaded[12]).RunAndGetVariable().name);
            }
        }
        [Fact]
        public void ConversionBlocksConvertOrGiveTheirFallback()
        {
            using (Scene scene = new Scene())
            {
                plyBlox hero = scene.Blox("Hero");
                GameObject rock = scene.Object("Rock");
                Color tint = new Color(0.5f, 0.25f, 1f, 1f);
                // Successful rows: 3 gives true, 2.75 truncates to 2 rather than rounding, a
                // Vector2 prints as (1.00, 2.00), Vector3 to Vector2 drops z, Vector2 to Vector3
                // adds z 0, and hero's transform leads to its GameObject and to the blox itself.
                var rows = new (plyValue_Block block, object expected)[]
                {
                    (As<AsBool_plyBlock>(new Int_Value { value = 3 }), true),
                    (As<AsInt_plyBlock>(new Float_Value { value = 2.75f }), 2),
                    (As<AsFloat_plyBlock>(new Int_Value { value = 5 }), 5f),
                    (As<AsString_plyBlock>(new Vector2_Value { value = new Vector2(1, 2) }), "(1.00, 2.00)"),
                    (As<AsColor_plyBlock>(new Color_Value { value = tint }), tint),
                    (As<AsRect_plyBlock>(new Rect_Value { value = new Rect(1, 2, 3, 4) }), new Rect(1, 2, 3, 4)),
                    (As<AsVector2_plyBlock>(new Vector3_Value { value = new Vector3(1, 2, 3) }), new Vector2(1, 2)),
                    (As<AsVector3_plyBlock>(new Vector2_Value { value = new Vector2(1, 2) }), new Vector3(1, 2, 0)),
                    (As<AsGameObject_plyBlock>(new Component_Value { value = hero.transform }), hero.gameObject),
                    (As<AsplyBlox_plyBlock>(new Component_Value { value = hero.transform }), hero),
                };
                // Each failing input can't be converted and yields the block's fallback, such as
                // Color.black for an Int or null for a GameObject with no blox.
                var failing = new (plyValue_Block block, object fallback)[]
                {
                    (As<AsBool_plyBlock>(new Vector2_Value()), false),
                    (As<AsInt_plyBlock>(new Color_Value()), 0),
                    (As<AsFloat_plyBlock>(Text("abc")), 0f),
                    (As<AsString_plyBlock>(new plyVar_Value()), ""),
                    (As<AsColor_plyBlock>(new Int_Value { value = 1 }), Color.black),
                    (As<AsRect_plyBlock>(new Vector2_Value()), Rect.zero),
                    (As<AsVector2_plyBlock>(new Float_Value { value = 1f }), Vector2.zero),
                    (As<AsVector3_plyBlock>(Text("1,2,3")), Vector3.zero),
                    (As<AsGameObject_plyBlock>(new Int_Value { value = 1 }), null),
                    (As<AsplyBlox_plyBlock>(new GameObject_Value { value = rock }), null),
                };
                // Successful and failing rows run together through Debug blocks at start, where
                // the conversion errors are logged, as the On Start tag below shows.
                plyValue_Block[] loaded = StartWith(scene, "Conv", rows.Concat(failing).Select(r => r.block).ToArray(), true);

                for (int i = 0; i < rows.Length; i++)
                {
                    Assert.Equal(rows[i].expected, loaded[i].RunAndGetValue());
                    Assert.True(loaded[i].blockIsValid);
                }
                for (int i = 0; i < failing.Length; i++)
                {
                    plyValue_Block block = loaded[rows.Length + i];
                    // The display name from plyBlockAttribute forms the end of the block's log tag
                    // after Common/Conversion/.
                    string name = block.GetType().GetCustomAttribute<plyBlockAttribute>().Name;
                    Assert.False(block.blockIsValid, name);
                    Assert.Equal(failing[i].fallback, block.RunAndGetValue());
                    // Exactly one matching error per failing block.
                    Assert.Single(scene.Log, l => l.StartsWith("Error: [Common/Conversion/" + name + "] in [Conv/Main/On Start]: Conversion failed"));
                }
                // The error total equals the failing rows, so no successful conversion logged one.
                Assert.Equal(failing.Length, scene.Log.Count(l => l.StartsWith("Error:")));
            }
        }
    }
}
