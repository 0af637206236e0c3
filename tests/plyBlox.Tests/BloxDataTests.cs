/*
 * Checks that a state's saved block data survives copying and loading through plyBloxData,
 * including every field kind, object link, chain link and active flag. It also checks that unknown
 * or changed types are logged and skipped while loading, and how a running chain reacts to
 * invalid, inactive and break blocks. Each test runs inside a Scene that is disposed when the test
 * ends, and reads back the Debug lines that Scene.Log collects with their level as a prefix.
 * Before loading, the tests alter the saved data by reaching into plyBloxData's private lists
 * through reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using plyBloxKit;
using UnityEngine;
using Xunit;
using static plyBloxKit.Tests.Scene;

namespace plyBloxKit.Tests
{
    /// <summary>
    /// An int-backed enum, saved both as a single field and as an array.
    /// </summary>
    public enum Mood { Calm, Angry }

    /// <summary>
    /// Its byte underlying type differs from Mood's int, so both enum kinds go through saving.
    /// </summary>
    public enum Size : byte { Small, Big }

    /// <summary>
    /// A plain class with no block base, saved both as a field and as array elements; a null
    /// element must come back as null.
    /// </summary>
    public class Pair
    {
        public int count;
        public string label;
    }

    /// <summary>
    /// A block of the test's own with a field of every kind plyBloxData saves.
    /// </summary>
    public class FieldKinds_plyBlock : plyBlock
    {
        [plyBlockField("flag")] public bool flag;
        [plyBlockField("letter")] public char letter;
        [plyBlockField("number")] public int number;
        [plyBlockField("amount")] public float amount;
        [plyBlockField("text")] public string text;
        [plyBlockField("mood")] public Mood mood;
        [plyBlockField("size")] public Size size;
        [plyBlockField("area")] public Rect area;
        [plyBlockField("point")] public Vector2 point;
        [plyBlockField("place")] public Vector3 place;
        [plyBlockField("tint")] public Color tint;
        /// <summary>
        /// Links to a block that is not in the chain; after loading it must point at the loaded
        /// copy, which the event also counts among its blocks.
        /// </summary>
        [plyBlockField("other")] public plyBlock other;
        /// <summary>
        /// Unity objects such as this one and clip must come back as the very same instances, not
        /// as copies.
        /// </summary>
        [plyBlockField("owner object")] public GameObject go;
        [plyBlockField("clip")] public AnimationClip clip;
        [plyBlockField("numbers")] public int[] numbers;
        [plyBlockField("moods")] public Mood[] moods;
        [plyBlockField("pair")] public Pair pair;
        [plyBlockField("pairs")] public Pair[] pairs;
        /// <summary>
        /// Has no plyBlockField attribute, so it is not saved and reads 0 after loading.
        /// </summary>
        public int notSaved;
    }

    public class BloxDataTests
    {
        /// <summary>
        /// Returns the live private list of plyBloxData by field name, so edits made through it
        /// change what Deserialize sees; a wrong name makes GetField return null and the call
        /// throw.
        /// </summary>
        static List<T> Saved<T>(plyBloxData data, string list)
        {
            return (List<T>)typeof(plyBloxData).GetField(list, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(data);
        }

        [Fact]
        public void EveryFieldKindAndLinkComesBackAfterSaving()
        {
            using (Scene scene = new Scene())
            {
                GameObject go = scene.Object("Prop");
                AnimationClip clip = new AnimationClip { length = 2 };
                // Reached only through kinds.other and never placed in the chain itself.
                Probe_plyBlock referenced = new Probe_plyBlock { label = "ref" };
                // Every saved field gets a value other than its default, so a field that failed to
                // load would show; notSaved gets 9 only to prove it is dropped.
                FieldKinds_plyBlock kinds = new FieldKinds_plyBlock
                {
                    flag = true, letter = 'x', number = -7, amount = 2.5f, text = "hi", mood = Mood.Angry, size = Size.Big,
                    area = new Rect(1, 2, 3, 4), point = new Vector2(5, 6), place = new Vector3(7, 8, 9),
                    tint = new Color(0.1f, 0.2f, 0.3f, 0.4f), other = referenced, go = go, clip = clip,
                    numbers = new[] { 3, 1, 2 }, moods = new[] { Mood.Angry, Mood.Calm }, pair = new Pair { count = 2, label = "two" }, pairs = new[] { null, new Pair { count = 1 } }, notSaved = 9
                };
                Debug_plyBlock inside = Say("inside");
                // The container holds inside as its child, which must keep its owner link after
                // loading.
                Comment_plyBlock container = Editor.Children(new Comment_plyBlock(), inside);
                Debug_plyBlock off = Say("off");
                off.active = false;
                plyEvent hidden = Editor.Event("Hidden", Say("hidden"));
                hidden.active = false;
                // The On Start chain is kinds, then container, then the inactive off block; the
                // inactive Hidden event is saved after it.
                plyState state = Editor.State("Main", Editor.Event("On Start", kinds, container, off), hidden);

                // The copy is taken before Cleanup, which the next two checks show leaves the
                // original with no used types and no events to load.
                plyBloxData copy = state.data.Copy();
                state.data.Cleanup();
                Assert.Empty(state.data.GetUsedTypes());
                Assert.Empty(state.data.Deserialize(state, scene.Blox("Empty"), true));
                List<plyEvent> events = copy.Deserialize(state, scene.Blox("Loader"), true);

                FieldKinds_plyBlock k = (FieldKinds_plyBlock)events[0].firstBlock;
                // The loaded block must be a new instance, so the values below come from the saved
                // data and not from the original object.
                Assert.NotSame(kinds, k);
                // Boxed values are compared with Equals, so the struct and enum fields are checked
                // by value.
                Assert.Equal(new object[] { true, 'x', -7, 2.5f, "hi", Mood.Angry, Size.Big, new Rect(1, 2, 3, 4), new Vector2(5, 6), new Vector3(7, 8, 9), new Color(0.1f, 0.2f, 0.3f, 0.4f) },
                    new object[] { k.flag, k.letter, k.number, k.amount, k.text, k.mood, k.size, k.area, k.point, k.place, k.tint });
                Assert.Same(go, k.go);
                Assert.Same(clip, k.clip);
                Assert.Equal(new[] { 3, 1, 2 }, k.numbers);
                Assert.Equal(new[] { Mood.Angry, Mood.Calm }, k.moods);
                Assert.Equal(2, k.pair.count);
                Assert.Equal("two", k.pair.label);
                Assert.Null(k.pairs[0]);
                Assert.Equal(1, k.pairs[1].count);
                Assert.Equal(0, k.notSaved);
                Assert.Contains("Log: ref created", scene.Log);

                // Seven counts every block the event holds, including the linked probe, the child
                // and the value blocks, not only the three top-level blocks of the chain.
                Assert.Equal(7, events[0].blocks.Count);
                Assert.Contains(k.other, events[0].blocks);
                Assert.IsType<Probe_plyBlock>(k.other);
                // The next and prev links are rebuilt in both directions.
                Comment_plyBlock c = (Comment_plyBlock)k.next;
                Assert.Same(k, c.prev);
                Assert.Same(c, c.child.owner);
                Assert.Equal("inside", ((Debug_plyBlock)c.child).val.ToString());
                // The block after the container is the inactive off block, and it stays inactive.
                Assert.False(c.next.active);
                Assert.True(k.active);
                // Every loaded block, nested ones included, points back at the event it was loaded
                // into.
                Assert.All(events[0].blocks, b => Assert.Same(events[0], b.owningEvent));
                // The events keep their saved order, and the inactive one keeps its flag.
                Assert.Equal(new[] { "On Start", "Hidden" }, events.ConvertAll(e => e.name));
                Assert.False(events[1].active);

                // Each type appears once, even though two events and two Debug blocks were saved;
                // the order is asserted exactly.
                Assert.Equal(new[] { "plyBloxKit.plyEvent", "plyBloxKit.Tests.FieldKinds_plyBlock", "plyBloxKit.Tests.Probe_plyBlock", "plyBloxKit.Comment_plyBlock", "plyBloxKit.Debug_plyBlock", "plyBloxKit.String_Value" },
                    copy.GetUsedTypes());
            }
        }

        [Fact]
        public void UnknownBlockAndEventTypesAreLoggedAndSkipped()
        {
            using (Scene scene = new Scene())
            {
                // The Gone event holds only a Deg2Rad block, and On Start holds a probe followed
                // by a Debug block.
                plyState state = Editor.State("Main", Editor.Event("Gone", new Mathf_Deg2Rad_plyBlock()), Editor.Event("On Start", new Probe_plyBlock { label = "kept" }, Say("after")));
                // eventTypes has one entry per saved event: renaming entry 0 removes only Gone,
                // while the second event, which has the same type, still loads.
                Saved<string>(state.data, "eventTypes")[0] = "Removed.Event";
                // Entry 2 is the Debug block after the probe; the checks below show the probe
                // loads with no next block, so the unknown block is dropped and the chain still
                // loads.
                Saved<string>(state.data, "blockTypes")[2] = "Removed.Block";

                plyBlox blox = scene.Run(scene.Blox("Old", state), 2);

                Assert.Contains("Error: The Event Type could not be found: Removed.Event", scene.Log);
                Assert.Contains("Error: The Block Type could not be found: Removed.Block. It was used in Blox on: Old (UnityEngine.GameObject)", scene.Log);
                plyEvent start = Assert.Single(blox.CurrentState.Events(blox));
                Assert.Equal("On Start", start.name);
                Assert.Null(start.firstBlock.next);
                Assert.Contains("Log: kept ran in Old", scene.Log);
                // The Deg2Rad block existed only in the dropped event, so its missing-field error
                // never appears.
                Assert.False(scene.Logged("Degrees field should be set."));

                // Loading with no blox or state, where a saved field's type has since changed.
                plyState moved = Editor.State("Moved", Editor.Event("On Start", new AudioSource_Mute_plyBlock { target = new Component_Value() }, Say("gone")));
                // Entry 0 now names another block type whose target field has a different type, so
                // loading reports a changed field instead of failing.
                Saved<string>(moved.data, "blockTypes")[0] = typeof(plyGame.CharacterController_Move_plyBlock).FullName;
                Saved<string>(moved.data, "blockTypes")[2] = "Removed.Block";
                // The event still loads. With no blox and no state, the error text prints empty
                // names where the blox and the state would go.
                Assert.Single(moved.data.Deserialize(null, null, false));
                Assert.Contains("Error: The Block Type could not be found: Removed.Block. It was used in Blox on: ", scene.Log);
                Assert.Contains("Error: The type of Field: [target] in Block: [plyGame.CharacterController_Move_plyBlock] and State: [] of Blox on [] has changed. Please check and update the block.", scene.Log);

                // Saved arrays whose field has since become a plain field, or an array of another type.
                plyState changed = Editor.State("Changed", Editor.Event("On Start", new FieldKinds_plyBlock { numbers = new[] { 1 } }));
                // blockData holds one FieldData per saved field; renaming a record points its
                // saved value at a field of another shape.
                List<plyBloxData.FieldData> fields = Saved<plyBloxData.FieldData>(changed.data, "blockData");
                // A saved int array now targets pairs, which is a Pair array.
                fields.Find(f => f.name == "numbers").name = "pairs";
                // A saved enum array now targets text, which is a plain string.
                fields.Find(f => f.name == "moods").name = "text";
                Assert.Single(changed.data.Deserialize(null, null, false));
                Assert.Contains("Error: The type of Field: [pairs] in Block: [plyBloxKit.Tests.FieldKinds_plyBlock] and State: [] of Blox on [] has changed. Please check and update the block.", scene.Log);
                Assert.Contains("Error: The type of Field: [text] in Block: [plyBloxKit.Tests.FieldKinds_plyBlock] and State: [] of Blox on [] has changed. Please check and update the block.", scene.Log);
            }
        }

        [Fact]
        public void BlockChainsFollowTheErrorBreakActiveAndValidRules()
        {
            using (Scene scene = new Scene())
            {
                Debug_plyBlock skipped = Say("skipped");
                skipped.active = false;
                plyEvent start = Editor.Event("On Start", Say("one"), new AudioSource_Mute_plyBlock(), skipped, new AudioSource_SetLoop_plyBlock(),
                    Editor.Children(new Comment_plyBlock(), Say("inside"), new List_Len_plyBlock { name = Text("none") }, Say("after error")),
                    Say("two"), new BreakLoop_plyBlock(), Say("after break"));
                plyEvent other = Editor.Event("Other", new Mathf_Deg2Rad_plyBlock(), Say("blocked"));
                plyEvent off = Editor.Event("On Start", Say("inactive event"));
                off.active = false;
                plyBlox blox = scene.Run(scene.Blox("Flow", Editor.State("Main", start, other, off)), 2);
                blox.RunEvent("Other");

                // The log shows one, inside and two only. The invalid Mute block reports an error
                // and the chain goes on, and skipped is inactive. The List Length error stops the
                // rest of the container's children, but the chain continues after the container.
                // The break stops after break, the Deg2Rad error keeps blocked from running, and
                // the inactive event never runs.
                Assert.Equal(new[] { "one", "inside", "two" }, scene.Log.FindAll(l => l.StartsWith("Log: ")).ConvertAll(l => l.Substring(5)));
                Assert.Contains("Error: [Math/MathF/Deg2Rad] in [Flow/Main/Other]: Degrees field should be set.", scene.Log);
                Assert.Contains("Error: [Audio/Audio/(un)Mute] in [Flow/Main/On Start]: Target is invalid.", scene.Log);
                Assert.Contains("Error: [Common/List/List Length] in [Flow/Main/On Start]: The List could not be found.", scene.Log);
                // Blocks that reported an error are left marked invalid.
                Assert.False(Scene.Block<List_Len_plyBlock>(blox).blockIsValid);
                Assert.False(Scene.Block<AudioSource_Mute_plyBlock>(blox).blockIsValid);
            }
        }

        [Fact]
        public void IsValidFollowAcceptsOnlyTheListedTypes()
        {
            // With FollowOnly not set, any block type is accepted as a follower.
            plyBlockAttribute attr = new plyBlockAttribute("Common", "Misc", "Any", BlockType.Action);
            Assert.True(attr.IsValidFollow(typeof(Debug_plyBlock)));
            attr.FollowOnly = new[] { typeof(Comment_plyBlock) };
            Assert.True(attr.IsValidFollow(typeof(Comment_plyBlock)));
            Assert.False(attr.IsValidFollow(typeof(Debug_plyBlock)));
            // Once a list is set, null is rejected.
            Assert.False(attr.IsValidFollow(null));
            // An empty list accepts nothing, which is not the same as having no list at all.
            attr.FollowOnly = new System.Type[0];
            Assert.False(attr.IsValidFollow(typeof(Comment_plyBlock)));
        }
    }
}
