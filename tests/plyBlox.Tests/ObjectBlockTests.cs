/*
 * Builds one blox on Hero whose start events destroy objects at once and after a delay, keep
 * objects across scene loads, find objects by name, clone a prototype and look up components, then
 * checks the scene and the log. Blocks are read back with Scene.Block, whose index counts blocks
 * of one type across the events in build order, so GetComponent indexes 5 and 6 belong to the Look
 * event. Look is then run twice, with its local variable pointed at different objects in between.
 */
using plyBloxKit;
using UnityEngine;
using Xunit;
using static plyBloxKit.Tests.Scene;

namespace plyBloxKit.Tests
{
    public class ObjectBlockTests
    {
        /// <summary>
        /// Leaves idx null when index is 0, so the first match is taken; a positive index is
        /// wrapped, e.g. index 1 picks Hero's second AudioSource, as asserted below. With from left
        /// null the target is unset, and those lookups resolve on Hero, the blox's own object.
        /// </summary>
        static GetComponent_plyBlock Get(string type, GameObject_Value from = null, int index = 0, bool children = false, bool silent = false)
        {
            return new GetComponent_plyBlock { componentName = type, target = from, idx = index > 0 ? new Int_Value { value = index } : null, orChildren = children, silent = silent };
        }

        /// <summary>
        /// Reads the local variable who each time the block runs, so changing that variable between
        /// RunEvent calls retargets the Look blocks without rebuilding them.
        /// </summary>
        static GameObject_Value Who()
        {
            return new GetLocalVar_asGameObject_plyBlock { varName = "who" };
        }

        [Fact]
        public void ObjectBlocksDestroyKeepFindGetAndCreateObjects()
        {
            using (Scene scene = new Scene())
            {
                // Two AudioSources give the index lookup a second component to find.
                GameObject hero = scene.Object("Hero", typeof(AudioSource), typeof(AudioSource));
                GameObject ear = scene.Object("Ear", typeof(Animator));
                // Ear is Hero's child and Hero has no Animator, so the Animator is found only when
                // children are searched.
                ear.transform.parent = hero.transform;
                ear.SetActive(true);
                GameObject doomed = scene.Object("Doomed");
                GameObject later = scene.Object("Later");
                GameObject keeper = scene.Object("Keeper");
                keeper.SetActive(true);
                GameObject proto = scene.Object("Proto");

                // A second event also named On Start holds a Destroy with an empty target, whose
                // error is checked further down.
                plyBlox blox = scene.Blox(hero, Editor.State("Main",
                    Editor.Event("On Start",
                        new DestroyObject_plyBlock { target = new UnityObject_Value { value = doomed } },
                        new DestroyObject_plyBlock { target = new UnityObject_Value { value = later }, delay = 0.1f },
                        new DontDestroyOnLoadObject_plyBlock(),
                        new DontDestroyOnLoadObject_plyBlock { target = new UnityObject_Value { value = keeper } },
                        Show(new FindObjectByName_plyBlock { name = "Keeper" }),
                        Show(new FindObjectByName_plyBlock { name = "Nobody" }),
                        new InstantiateObject_plyBlock { prefab = new GameObject_Value { value = proto }, saveIn = new plyVar_Value { value = new plyVar { name = "plain" } } },
                        new InstantiateObject_plyBlock
                        {
                            prefab = new GameObject_Value { value = proto },
                            pos = new Vector3_Value { value = new Vector3(1f, 2f, 3f) },
                            rot = new Vector3_Value { value = new Vector3(0f, 90f, 0f) },
                            saveIn = new plyVar_Value { value = new plyVar { name = "placed" } }
                        },
                        Show(Get("AudioSource")),
                        Show(Get("AudioSource", index: 1)),
                        Show(Get("Animator", children: true)),
                        Show(Get("Animator", silent: true)),
                        Show(Get("CharacterController"))),
                    Editor.Event("On Start", new DestroyObject_plyBlock { target = new UnityObject_Value() }),
                    Editor.Event("Look", Show(Get("AudioSource", Who(), silent: true)), Show(Get("AudioSource", Who())))));
                // Both variables are added before Run: who gives Who() its object, and placed
                // makes the second Instantiate store its clone in a local, while plain stays
                // undefined.
                blox.vars.Add(Scene.Var("who", hero));
                blox.vars.Add(Scene.Var("placed", 0));
                scene.Run(blox, 2);

                // Destroy: at the end of this frame, or once the delay's frames have passed.
                Assert.True(doomed == null);
                scene.Frames(4);
                Assert.False(later == null);
                scene.Frames(1);
                Assert.True(later == null);

                // The Dont Destroy On Load block with no target acts on Hero itself; Proto, only
                // cloned, stays in its scene.
                Assert.Equal("DontDestroyOnLoad", hero.scene.name);
                Assert.Equal("DontDestroyOnLoad", keeper.scene.name);
                Assert.Equal("SampleScene", proto.scene.name);

                // A known name returns its object; an unknown one returns null and logs a warning.
                Assert.Same(keeper, Scene.Block<FindObjectByName_plyBlock>(blox, 0).value);
                Assert.Null(Scene.Block<FindObjectByName_plyBlock>(blox, 1).value);
                Assert.True(scene.Logged("Warning: [Object/Object/Find By Name] in [Hero/Main/On Start]: The object named [Nobody]"));

                // "and set": a variable defined nowhere stays the block's own; a local takes the clone.
                GameObject plain = (GameObject)Scene.Block<plyVar_Value>(blox, 0).value.objValue;
                Assert.False(blox.LocalVariableDefined("plain") || blox.GlobalVariableDefined("plain"));
                GameObject placed = (GameObject)blox.GetLocalVarValue("placed");
                Assert.NotNull(plain);
                Assert.NotSame(proto, plain);
                Assert.NotSame(plain, placed);
                Assert.Equal(new Vector3(1f, 2f, 3f), placed.transform.position);
                Assert.Equal(Quaternion.Euler(new Vector3(0f, 90f, 0f)), placed.transform.rotation);

                // The two AudioSources in GetComponents order, matching the blocks' index 0 and
                // index 1.
                AudioSource[] sources = { hero.GetComponents(typeof(AudioSource))[0] as AudioSource, hero.GetComponents(typeof(AudioSource))[1] as AudioSource };
                Assert.Same(sources[0], Scene.Block<GetComponent_plyBlock>(blox, 0).value);
                Assert.Same(sources[1], Scene.Block<GetComponent_plyBlock>(blox, 1).value);
                Assert.Same(ear.GetComponent<Animator>(), Scene.Block<GetComponent_plyBlock>(blox, 2).value);
                // The silent Animator lookup on Hero without children finds nothing and logs
                // nothing, while the non-silent CharacterController lookup logs an error.
                Assert.Null(Scene.Block<GetComponent_plyBlock>(blox, 3).value);
                Assert.False(scene.Logged("[UnityEngine.Animator] on object [Hero]"));
                Assert.Null(Scene.Block<GetComponent_plyBlock>(blox, 4).value);
                Assert.Contains("Error: [Object/Component/Get Component] in [Hero/Main/On Start]: Failed to get component of type [UnityEngine.CharacterController] on object [Hero].", scene.Log);

                // This error comes from the second On Start event's Destroy with an empty target.
                Assert.Contains("Error: [Object/Object/Destroy] in [Hero/Main/On Start]: The Target is invalid.", scene.Log);

                // A lookup that fails after one that succeeded gives null, silent or not.
                blox.RunEvent("Look");
                Assert.Same(sources[0], Scene.Block<GetComponent_plyBlock>(blox, 5).value);
                Assert.Same(sources[0], Scene.Block<GetComponent_plyBlock>(blox, 6).value);
                blox.SetLocalVarValue("who", keeper);
                blox.RunEvent("Look");
                Assert.Null(Scene.Block<GetComponent_plyBlock>(blox, 5).value);
                Assert.Null(Scene.Block<GetComponent_plyBlock>(blox, 6).value);
                Assert.Contains("Error: [Object/Component/Get Component] in [Hero/Main/Look]: Failed to get component of type [UnityEngine.AudioSource] on object [Keeper].", scene.Log);

                // The two clones are destroyed by hand.
                Object.Destroy(plain);
                Object.Destroy(placed);
            }
        }
    }
}
