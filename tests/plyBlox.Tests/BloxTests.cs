/*
 * Checks a blox component's run-time behaviour inside a Scene. The tests cover which engine
 * callbacks drive which named events and when, state switching with its exit and enter events, and
 * events fired by a handler component. They also cover running events by name, now or after a
 * delay, local and global variables with their string encoding, named lists, and copying one blox
 * to another. Probe_plyBlock logs each lifecycle call, so the order can be read back from
 * scene.Log. Tapped_plyEvent with TapHandler shows how an event type names the component that
 * fires it.
 */
using System.Collections.Generic;
using plyBloxKit;
using UnityEngine;
using Xunit;

namespace plyBloxKit.Tests
{
    /// <summary>
    /// A block of the test's own, as a game adds its blocks: it logs when it is created,
    /// initialised and run, and may switch its blox to another state when run.
    /// </summary>
    public class Probe_plyBlock : plyBlock
    {
        [plyBlockField("Label")]
        public string label = "";

        [plyBlockField("Go to state")]
        public string goTo = "";

        /// <summary>
        /// Logs a line so the tests can see when a block is created relative to Initialise and Run.
        /// </summary>
        public override void Created() { Debug.Log(label + " created"); }

        public override void Initialise() { Debug.Log(label + " initialised"); }

        /// <summary>
        /// Logs with the owning blox's name, so the tests can tell which blox ran a copied block,
        /// then returns OK so the chain goes on.
        /// </summary>
        public override BlockReturn Run(BlockReturn param)
        {
            Debug.Log(label + " ran in " + owningBlox.name);
            // A non-empty goTo switches state from inside a running event, which the state tests
            // use to see what happens to the rest of the frame.
            if (goTo != "") owningBlox.SetState(goTo);
            return BlockReturn.OK;
        }
    }

    /// <summary>
    /// An event type and its handler of the test's own, as a game adds them: the handler fires its
    /// events when tapped.
    /// </summary>
    public class Tapped_plyEvent : plyEvent
    {
        /// <summary>
        /// The blox puts a component of this type on its GameObject; the handler test finds it with
        /// GetComponent.
        /// </summary>
        public override System.Type HandlerType() { return typeof(TapHandler); }
    }

    public class TapHandler : plyEventHandler
    {
        /// <summary>
        /// Runs every event the handler currently holds, in list order.
        /// </summary>
        public void Tap() { foreach (plyEvent e in events) e.Run(); }
    }

    public class BloxTests
    {
        static Probe_plyBlock Probe(string label, string goTo = "")
        {
            return new Probe_plyBlock { label = label, goTo = goTo };
        }

        static int Count(Scene scene, string line)
        {
            // Counts exact whole-line matches, so a repeated run shows up as a higher number.
            return scene.Log.FindAll(l => l == line).Count;
        }

        [Fact]
        public void RunsEachEventWhenTheEngineCallsTheBlox()
        {
            using (Scene scene = new Scene())
            {
                plyBlox blox = scene.Blox("Hero", Editor.State("Main",
                    Editor.Event("On Start", Probe("start")), Editor.Event("On Update", Probe("update")),
                    Editor.Event("On LateUpdate", Probe("late")), Editor.Event("On FixedUpdate", Probe("fixed")),
                    Editor.Event("On Enable", Probe("enable")), Editor.Event("On Disable", Probe("disable")),
                    Editor.Event("On Destroy", Probe("destroy"))));

                // With zero frames, the blocks are already created and On Enable has run, but
                // Initialise has not yet been called.
                scene.Run(blox, 0);
                Assert.Equal("Main", blox.CurrentState.name);
                Assert.Contains("Log: start created", scene.Log);
                Assert.Contains("Log: enable ran in Hero", scene.Log);
                Assert.DoesNotContain("Log: start initialised", scene.Log);

                // Initialise runs during the first frame; no event runs until the next one.
                scene.Frames(1);
                Assert.Contains("Log: start initialised", scene.Log);
                Assert.DoesNotContain("Log: start ran in Hero", scene.Log);
                Assert.DoesNotContain("Log: update ran in Hero", scene.Log);

                scene.Frames(1);
                Assert.Contains("Log: start ran in Hero", scene.Log);
                // After five frames in all, On Start has run once, On LateUpdate four times, and
                // On Update and On FixedUpdate three times each. So in the frame where On Start
                // runs, the late event already runs but the update events do not.
                scene.Frames(3);
                Assert.Equal(3, Count(scene, "Log: update ran in Hero"));
                Assert.Equal(3, Count(scene, "Log: fixed ran in Hero"));
                Assert.Equal(4, Count(scene, "Log: late ran in Hero"));
                Assert.Equal(1, Count(scene, "Log: start ran in Hero"));

                // Disabling runs On Disable at once and stops the update events from the next
                // frame on.
                blox.enabled = false;
                Assert.Contains("Log: disable ran in Hero", scene.Log);
                scene.Frames(1);
                Assert.Equal(3, Count(scene, "Log: update ran in Hero"));
                // Enabling again runs On Enable a second time.
                blox.enabled = true;
                Assert.Equal(2, Count(scene, "Log: enable ran in Hero"));

                // On Destroy runs once the destroy takes effect in the following frame.
                Object.Destroy(blox.gameObject);
                scene.Frames(1);
                Assert.Contains("Log: destroy ran in Hero", scene.Log);
            }
        }

        [Fact]
        public void ABloxWithoutStatesSwitchesItselfOff()
        {
            using (Scene scene = new Scene())
            {
                // A blox with no states turns its own enabled flag off after one frame.
                Assert.False(scene.Run(scene.Blox("Empty"), 1).enabled);
            }
        }

        [Fact]
        public void SetStateRunsExitThenEnterEventsNextFrame()
        {
            using (Scene scene = new Scene())
            {
                plyState idle = Editor.State("Idle", Editor.Event("On State Enter", Probe("enter idle")),
                    Editor.Event("On State Exit", Probe("exit idle")));
                plyState alert = Editor.State("Alert", Editor.Event("On State Enter", Probe("enter alert")),
                    Editor.Event("On State Exit", Probe("exit alert", "Calm")));
                // Idle is listed first and becomes the current state after the three frames.
                plyBlox blox = scene.Run(scene.Blox("Guard", idle, alert, Editor.State("Calm")), 3);
                Assert.Contains("Log: enter idle ran in Guard", scene.Log);

                // SetState runs the old state's exit event and changes the current state at once;
                // the new state's enter event waits for the next frame.
                blox.SetState("Alert");
                Assert.Equal("Log: exit idle ran in Guard", scene.Log[scene.Log.Count - 1]);
                Assert.Same(alert, blox.CurrentState);
                scene.Frames(1);
                Assert.Contains("Log: enter alert ran in Guard", scene.Log);

                // The exit event's own state change runs once; the change asked for still wins.
                Assert.True(blox.SetCurrentState(idle));
                Assert.Equal(1, Count(scene, "Log: exit alert ran in Guard"));
                Assert.Same(idle, blox.CurrentState);
                scene.Frames(1);
                Assert.Equal(2, Count(scene, "Log: enter idle ran in Guard"));

                int before = scene.Log.Count;
                // Asking for the current state returns true but only logs one warning, and no
                // enter event follows in the next frame.
                Assert.True(blox.SetCurrentState("Idle"));
                Assert.Equal(before + 1, scene.Log.Count);
                Assert.StartsWith("Warning: The Blox on [Guard] is already in the State [Idle].", scene.Log[before]);
                scene.Frames(1);
                Assert.Equal(2, Count(scene, "Log: enter idle ran in Guard"));

                // An unknown name logs an error and leaves the state unchanged.
                blox.SetState("Nowhere");
                Assert.Contains("Error: Failed to set the state named: Nowhere", scene.Log);
                // A state object that is not one of this blox's states is refused even though its
                // name matches, and the current state is kept.
                Assert.False(blox.SetCurrentState(Editor.State("Idle")));
                Assert.Same(idle, blox.CurrentState);
            }
        }

        [Fact]
        public void AStateChangeInAnEventStopsTheRestOfThatFramesEvents()
        {
            using (Scene scene = new Scene())
            {
                plyState first = Editor.State("First", Editor.Event("On Update", Probe("leave", "Second")),
                    Editor.Event("On Update", Probe("after leave")));
                // In the first update, the state change stops the second On Update event of that
                // frame; the new state's update runs in the next frame.
                plyBlox blox = scene.Run(scene.Blox("Walker", first, Editor.State("Second", Editor.Event("On Update", Probe("second")))), 3);

                Assert.Contains("Log: leave ran in Walker", scene.Log);
                Assert.DoesNotContain("Log: after leave ran in Walker", scene.Log);
                Assert.Equal("Second", blox.CurrentState.name);
                scene.Frames(1);
                Assert.Contains("Log: second ran in Walker", scene.Log);
            }
        }

        [Fact]
        public void HandlerEventsGoToTheirHandlerWhileTheirStateIsCurrent()
        {
            using (Scene scene = new Scene())
            {
                // Built by hand rather than through Editor.Event, so both firstBlock and the
                // blocks list are filled here.
                plyEvent tapped = new Tapped_plyEvent { name = "Tapped", uniqueIdent = "Tapped", firstBlock = Probe("tapped") };
                tapped.blocks.Add(tapped.firstBlock);
                plyBlox blox = scene.Run(scene.Blox("Button", Editor.State("Up", tapped), Editor.State("Down")), 0);
                TapHandler handler = blox.gameObject.GetComponent<TapHandler>();

                Assert.True(handler.enabled);
                handler.Tap();
                Assert.Contains("Log: tapped ran in Button", scene.Log);
                blox.SetState("Down");
                // Leaving the event's state disables the handler, and a Tap while in Down adds no
                // run.
                Assert.False(handler.enabled);
                handler.Tap();
                Assert.Equal(1, Count(scene, "Log: tapped ran in Button"));
                blox.SetState("Up");
                // Returning to the state enables the same handler again instead of adding a second
                // one.
                Assert.Same(handler, blox.gameObject.GetComponent<TapHandler>());
                handler.Tap();
                Assert.Equal(2, Count(scene, "Log: tapped ran in Button"));
            }
        }

        [Fact]
        public void EventsRunByNameNowOrAfterSomeSeconds()
        {
            using (Scene scene = new Scene())
            {
                plyBlox blox = scene.Run(scene.Blox("Target", Editor.State("Main", Editor.Event("Hit", Probe("hit")))), 2);

                // TriggerEvent and RunEvent both run the event at once.
                blox.TriggerEvent("Hit");
                blox.RunEvent("Hit");
                Assert.Equal(2, Count(scene, "Log: hit ran in Target"));

                blox.gameObject.SetActive(false);
                // A delayed run sets the inactive GameObject active again; the event itself waits
                // until enough frames have passed, which here is after five frames but not after
                // two.
                blox.RunEvent(blox.GetEvent("Hit"), 0.05f);
                Assert.True(blox.gameObject.activeSelf);
                scene.Frames(2);
                Assert.Equal(2, Count(scene, "Log: hit ran in Target"));
                scene.Frames(3);
                Assert.Equal(3, Count(scene, "Log: hit ran in Target"));

                // An empty name and an unknown name each log their own error, and RunEvent returns
                // false for the unknown one.
                blox.TriggerEvent("");
                blox.TriggerEvent("Miss");
                Assert.False(blox.RunEvent("Miss"));
                Assert.Contains("Error: The Event name should not be null or empty.", scene.Log);
                Assert.Contains("Error: The Event [Miss] is not in the Blox: Target", scene.Log);
            }
        }

        /// <summary>
        /// One value of each kind used in the variable tests: bool, int, float, string, Vector2,
        /// Vector3, Color and Rect.
        /// </summary>
        static readonly object[] EightKinds = { true, 42, 1.5f, "text", new Vector2(1, 2), new Vector3(1, 2, 3), new Color(0.25f, 0.5f, 0.75f, 1), new Rect(1, 2, 3, 4) };

        [Fact]
        public void LocalVariablesAreReadSetAndEncoded()
        {
            using (Scene scene = new Scene())
            {
                plyBlox blox = scene.Blox("Hero", Editor.State("Main"));
                // Variables added before Run are defined once the blox starts.
                blox.vars.Add(Scene.Var("hp", 5, true));
                scene.Run(blox, 0);

                Assert.True(blox.LocalVariableDefined("hp"));
                Assert.Equal(5, blox.GetLocalVarValue("hp"));
                // SetLocalVarValue returns the variable it changed, the same object that
                // GetLocalVariable gives.
                Assert.Same(blox.GetLocalVariable("hp"), blox.SetLocalVarValue("hp", 7));
                Assert.Equal(7, blox.GetLocalVariable("hp").intValue);
                // Setting an unknown name creates the variable; these are created with true as the
                // last argument, and temp without it.
                for (int i = 0; i < EightKinds.Length; i++) blox.SetLocalVarValue("v" + i, EightKinds[i], true);
                blox.SetLocalVarValue("temp", 3);
                // An empty name is never defined, and a missing name reads as null rather than
                // throwing.
                Assert.False(blox.LocalVariableDefined(""));
                Assert.Null(blox.GetLocalVarValue("missing"));

                plyBlox other = scene.Run(scene.Blox("Other", Editor.State("Main")), 0);
                // Encoding with false leaves out temp, the only variable set without the true
                // flag, while every other value round-trips to an equal value.
                other.DecodeLocalVariables(blox.EncodeLocalVariables(false));
                for (int i = 0; i < EightKinds.Length; i++) Assert.Equal(EightKinds[i], other.GetLocalVarValue("v" + i));
                Assert.Equal(7, other.GetLocalVarValue("hp"));
                Assert.False(other.LocalVariableDefined("temp"));
                // Encoding with true also includes temp.
                other.DecodeLocalVariables(blox.EncodeLocalVariables(true));
                Assert.Equal(3, other.GetLocalVarValue("temp"));
            }
        }

        [Fact]
        public void GlobalVariablesLiveOnOneInstanceMadeFromThePrefab()
        {
            using (Scene scene = new Scene())
            {
                // Destroys the global instance GetInstance gives, and waits a frame for the
                // destroy to happen, so the blox below builds its own from the prefab.
                Object.Destroy(plyBloxGlobal.GetInstance(null).gameObject);
                scene.Frames(1);
                GameObject prefab = scene.Object("Globals", typeof(plyBloxGlobal));
                prefab.GetComponent<plyBloxGlobal>().vars.Add(Scene.Var("score", 3, true));
                plyBlox blox = scene.Blox("Hero", Editor.State("Main"));
                blox.plyBloxGlobalPrefab = prefab;
                scene.Run(blox, 0);

                Assert.True(blox.GlobalVariableDefined("score"));
                Assert.Equal(3, blox.GetGlobalVarValue("score"));
                // The blox uses a clone made from the prefab, which is also the instance
                // GetInstance now returns.
                Assert.NotSame(prefab.GetComponent<plyBloxGlobal>(), blox.BloxGlobal);
                Assert.Same(blox.BloxGlobal, plyBloxGlobal.GetInstance(null));
                // The clone is moved into the scene Unity keeps across loads.
                Assert.Equal("DontDestroyOnLoad", blox.BloxGlobal.gameObject.scene.name);

                blox.SetGlobalVarValue("score", 4);
                // Changing the clone's value leaves the prefab's variable at 3.
                Assert.Equal(3, prefab.GetComponent<plyBloxGlobal>().vars[0].intValue);
                // Setting an unknown global name creates it.
                blox.SetGlobalVarValue("lives", 2);
                Assert.Equal(2, blox.GetGlobalVariable("lives").intValue);
                Assert.False(blox.GlobalVariableDefined("nothing"));

                string saved = blox.EncodeGlobalVariables(false);
                blox.SetGlobalVarValue("score", 0);
                blox.DecodeGlobalVariables(saved);
                Assert.Equal(4, blox.GetGlobalVarValue("score"));
                // lives was created without the true flag, so encoding with false leaves it out;
                // decoding restores score to 4.
                Assert.DoesNotContain("lives", saved);
            }
        }

        [Fact]
        public void AVariableListEncodesAndDecodesKeepingTheLastOfARepeatedName()
        {
            List<plyVar> vars = new List<plyVar>();
            // Only v3, the string, is built with false, so encoding with false drops it.
            for (int i = 0; i < EightKinds.Length; i++) vars.Add(Scene.Var("v" + i, EightKinds[i], i != 3));
            // A second v0 is added at the end with the value false.
            vars.Add(Scene.Var("v0", false, true));

            List<plyVar> decoded = plyBlox.DecodeVariables(plyBlox.EncodeVariables(vars, false));

            // Decoding keeps one v0, at the position of the first, but with the last value, false.
            Assert.Equal(new[] { "v0", "v1", "v2", "v4", "v5", "v6", "v7" }, decoded.ConvertAll(v => v.name));
            Assert.Equal(false, decoded[0].GetValue());
            // Decoded entries from 3 on are shifted by the missing v3; for example, decoded[3] is
            // v4, which matches vars[4].
            for (int i = 1; i < decoded.Count; i++) Assert.Equal(vars[i < 3 ? i : i + 1].GetValue(), decoded[i].GetValue());
        }

        [Fact]
        public void NamedListsAreMadeAddedToAndReadWithTheirErrors()
        {
            using (Scene scene = new Scene())
            {
                plyBlox blox = scene.Run(scene.Blox("Bag", Editor.State("Main")), 0);

                List<object> items = blox.CreateList("items");
                // CreateList returns the existing list when the name is already in use.
                Assert.Same(items, blox.CreateList("items"));
                Assert.True(blox.AddToList("items", "apple"));
                // AddToList creates the list when the name is new, as coins shows.
                Assert.True(blox.AddToList("coins", 5));
                Assert.Equal(new object[] { "apple" }, items);
                Assert.Equal(1, blox.ListLength("coins"));
                object value;
                Assert.True(blox.GetFromList("coins", 0, out value));
                Assert.Equal(5, value);

                Assert.False(blox.GetFromList("items", 1, out value));
                // The error gives the valid range as 0 to count minus one, which is 0..0 for the
                // one item in items.
                Assert.Contains("Error: [GetFromList] Index is invalid, it must be 0..0 but is: 1", scene.Log);
                Assert.Null(blox.GetList("none"));
                Assert.Contains("Error: [GetList] List does not exist: none", scene.Log);
                // A missing list reads as length -1, with its own error line.
                Assert.Equal(-1, blox.ListLength("none"));
                Assert.Contains("Error: [ListLength] List does not exist: none", scene.Log);
                // An empty name gives no list, and adding to it fails.
                Assert.Null(blox.CreateList(""));
                Assert.False(blox.AddToList("", 1));
            }
        }

        [Fact]
        public void CopyToGivesAnotherBloxItsOwnStatesAndVariables()
        {
            using (Scene scene = new Scene())
            {
                plyBlox original = scene.Blox("Original", Editor.State("Main", Editor.Event("On Start", Probe("copied"))));
                original.vars.Add(Scene.Var("hp", 5));
                plyBlox copy = scene.Blox("Copy");

                // CopyTo gives the copy new state and variable objects instead of sharing the
                // original's.
                original.CopyTo(copy);
                Assert.NotSame(original.states[0], copy.states[0]);
                Assert.NotSame(original.vars[0], copy.vars[0]);
                scene.Run(copy, 2);
                // Changing the copy's variable leaves the original's hp at 5.
                copy.SetLocalVarValue("hp", 9);

                Assert.Contains("Log: copied ran in Copy", scene.Log);
                Assert.Equal(5, original.vars[0].intValue);
                // The original still runs its own On Start after the copy has run.
                scene.Run(original, 2);
                Assert.Contains("Log: copied ran in Original", scene.Log);
            }
        }
    }
}
