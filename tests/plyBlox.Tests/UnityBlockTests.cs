/*
 * Runs animation, Mecanim, audio and character-controller blocks against real Unity components and
 * checks both the component state they leave and the errors they log. Each test builds Hero with
 * the component under test, usually a second object with the same component as an alternate target
 * and a plain object without it, then a blox on Hero. Blocks with no target act on Hero, those
 * given a target act on the second object, and every block aimed at the plain object logs an
 * invalid-target error. Value blocks are passed through Show and their results read back
 * afterwards with Scene.Block.
 */
using plyBloxKit;
using plyGame;
using UnityEngine;
using Xunit;
using static plyBloxKit.Tests.Scene;

namespace plyBloxKit.Tests
{
    public class UnityBlockTests
    {
        /// <summary>
        /// Names a clip through AniClipNameData, the alternative to the aniNameStr text field used
        /// by other blocks.
        /// </summary>
        static AniClipNameData Clip(string name) { return new AniClipNameData { name = name }; }

        /// <summary>
        /// Adds a one-second clip under each name to the object's existing Animation and enables
        /// its state, so every clip counts as playing before any block runs; the object must
        /// already carry an Animation component, or GetComponent returns null and AddClip fails.
        /// </summary>
        static Animation Clips(GameObject go, params string[] names)
        {
            Animation ani = go.GetComponent<Animation>();
            foreach (string name in names)
            {
                ani.AddClip(new AnimationClip { length = 1f }, name);
                ani[name].enabled = true;
            }
            return ani;
        }

        [Fact]
        public void AnimationBlocksStopBlendAndMixClipsByNameOrString()
        {
            using (Scene scene = new Scene())
            {
                GameObject hero = scene.Object("Hero", typeof(Animation));
                GameObject rig = scene.Object("Rig", typeof(Animation));
                rig.SetActive(true);
                Animation self = Clips(hero, "walk", "run", "idle");
                Animation other = Clips(rig, "wave", "jump");
                // Local factories build a fresh value block on each call, so no two blocks share
                // one value instance.
                Component_Value Rig() { return new Component_Value { value = other }; }
                Component_Value Tr(GameObject go) { return new Component_Value { value = go.transform }; }
                GameObject spine = scene.Object("Spine"), arm = scene.Object("Arm");

                // Each group sits in its own event and is started separately with RunEvent, so its
                // effects can be checked before the next group runs.
                plyBlox blox = scene.Blox(hero, Editor.State("Main",
                    Editor.Event("Stop",
                        new Animation_Stop_plyBlock { aniName = Clip("walk") },
                        new Animation_Stop_plyBlock { aniNameStr = Text("run") },
                        new Animation_Stop_plyBlock { aniNameStr = Text("wave"), aniTarget = Rig() }),
                    Editor.Event("Stop All", new Animation_StopAll_plyBlock(), new Animation_StopAll_plyBlock { aniTarget = Rig() }),
                    Editor.Event("Blend",
                        new Animation_Blend_plyBlock { aniName = Clip("walk"), speed = 1.5f, reverse = true, wrapMode = WrapMode.Loop, blendMode = AnimationBlendMode.Additive, layer = 2, targetWeight = 0.6f, fadeLength = 0.1f },
                        new Animation_Blend_plyBlock { aniNameStr = Text("jump"), aniTarget = Rig(), fadeLength = 0.1f }),
                    Editor.Event("Mix",
                        new Animation_AddMixingTransform_plyBlock { trVal = Tr(spine), aniName = Clip("walk") },
                        new Animation_AddMixingTransform_plyBlock { trVal = Tr(arm), aniNameStr = Text("walk") },
                        new Animation_AddMixingTransform_plyBlock { trVal = Tr(spine), aniNameStr = Text("wave"), aniTarget = Rig() },
                        new Animation_RemMixingTransform_plyBlock { trVal = Tr(spine), aniNameStr = Text("walk") },
                        new Animation_RemMixingTransform_plyBlock { trVal = Tr(spine), aniName = Clip("wave"), aniTarget = Rig() }),
                    Editor.Event("Mistakes",
                        new Animation_StopAll_plyBlock { aniTarget = Tr(spine) },
                        new Animation_Stop_plyBlock { aniNameStr = Text("fly") })));
                scene.Run(blox, 1);

                // Stops walk by clip, run by text and wave on Rig; idle and jump were not named
                // and keep playing.
                blox.RunEvent("Stop");
                Assert.False(self.IsPlaying("walk"));
                Assert.False(self.IsPlaying("run"));
                Assert.True(self.IsPlaying("idle"));
                Assert.False(other.IsPlaying("wave"));
                Assert.True(other.IsPlaying("jump"));
                // None of the three stops logged an error, so name lookup by clip and by text
                // succeeded on both objects.
                Assert.DoesNotContain(scene.Log, line => line.StartsWith("Error"));

                // Stop All with no target stops Hero's remaining clip, and the Rig variant stops
                // jump.
                blox.RunEvent("Stop All");
                Assert.False(self.IsPlaying("idle"));
                Assert.False(other.IsPlaying("jump"));

                // Walk is reversed at speed 1.5, giving speed -1.5 and a start time of 1, the end
                // of its one-second clip, plus the given wrap mode, blend mode and layer; jump,
                // given only a fade, ends with speed 1, time 0 and layer 1.
                blox.RunEvent("Blend");
                AnimationState walk = self["walk"], jump = other["jump"];
                Assert.Equal(1f, walk.time);
                Assert.Equal(-1.5f, walk.speed);
                Assert.Equal(WrapMode.Loop, walk.wrapMode);
                Assert.Equal(AnimationBlendMode.Additive, walk.blendMode);
                Assert.Equal(2, walk.layer);
                Assert.Equal(1f, jump.speed);
                Assert.Equal(0f, jump.time);
                Assert.Equal(1, jump.layer);
                // Five frames outlast the 0.1 fade, so walk has reached its target weight 0.6 and
                // jump the full weight 1; blending walk did not restart run.
                scene.Frames(5);
                Assert.Equal(0.6f, walk.weight, 4);
                Assert.Equal(1f, jump.weight, 4);
                Assert.False(self.IsPlaying("run"));

                // Walk gets spine by clip and arm by text, then loses spine by text, leaving only
                // arm; wave on Rig gets spine and loses it again through a clip name resolved on
                // Rig's Animation.
                blox.RunEvent("Mix");
                Assert.Equal(new[] { arm.transform }, walk.mixingTransforms);
                Assert.Empty(other["wave"].mixingTransforms);

                // Stop All aimed at spine's transform finds no Animation, and Stop with fly names
                // no clip; each logs its own error.
                blox.RunEvent("Mistakes");
                Assert.Contains("Error: [Anim/Animation/Stop All] in [Hero/Main/Mistakes]: Target is invalid.", scene.Log);
                Assert.Contains("Error: [Anim/Animation/Stop] in [Hero/Main/Mistakes]: The named animation was not found.", scene.Log);
            }
        }

        [Fact]
        public void MecanimBlocksPlayStatesAndSetAndGetSpeedAndParameters()
        {
            using (Scene scene = new Scene())
            {
                GameObject hero = scene.Object("Hero", typeof(Animator));
                GameObject rig = scene.Object("Rig", typeof(Animator));
                GameObject plain = scene.Object("Plain");
                GameObject_Value Rig() { return new GameObject_Value { value = rig }; }
                Float_Value F(float v) { return new Float_Value { value = v }; }
                Int_Value I(int v) { return new Int_Value { value = v }; }

                // One start event: crossfades and plays on several layers, speed set then read,
                // parameters set then read, and last a Play aimed at Plain, which has no Animator.
                plyBlox blox = scene.Blox(hero, Editor.State("Main",
                    Editor.Event("On Start",
                        new Mecanim_Crossfade_plyBlock { stateName = Text("Run"), transitionDuration = F(0.2f), layer = I(0) },
                        new Mecanim_Crossfade_plyBlock { stateName = Text("Jump"), transitionDuration = F(0.2f), layer = I(1), target = Rig(), cacheState = true },
                        new Mecanim_Play_plyBlock { stateName = Text("Idle"), layer = I(2) },
                        new Mecanim_Play_plyBlock { stateName = Text("Wave"), target = Rig(), cacheState = true },
                        new Mecanim_SetSpeed_plyBlock { paramVal = F(0.5f) },
                        new Mecanim_SetSpeed_plyBlock { paramVal = F(2f), target = Rig() },
                        Show(new Mecanim_GetSpeed_plyBlock()),
                        Show(new Mecanim_GetSpeed_plyBlock { target = Rig() }),
                        new Mecanim_SetBoolParam_plyBlock { paramName = Text("armed"), paramVal = new Bool_Value { value = true } },
                        new Mecanim_SetBoolParam_plyBlock { paramName = Text("armed"), paramVal = new Bool_Value { value = true }, target = Rig(), cacheParam = true },
                        new Mecanim_SetFloatParam_plyBlock { paramName = Text("speed"), paramVal = F(3f) },
                        new Mecanim_SetFloatParam_plyBlock { paramName = Text("blend"), paramVal = F(1f), dampTime = F(0.1f), target = Rig(), cacheParam = true },
                        new Mecanim_SetIntParam_plyBlock { paramName = Text("ammo"), paramVal = I(7) },
                        new Mecanim_SetIntParam_plyBlock { paramName = Text("ammo"), paramVal = I(3), target = Rig(), cacheParam = true },
                        new Mecanim_SetTriggerParam_plyBlock { paramName = Text("fire") },
                        new Mecanim_SetTriggerParam_plyBlock { paramName = Text("fire"), target = Rig(), cacheParam = true },
                        Show(new Mecanim_GetBoolParam_plyBlock { paramName = Text("armed") }),
                        Show(new Mecanim_GetBoolParam_plyBlock { paramName = Text("fire"), target = Rig(), cacheParam = true }),
                        Show(new Mecanim_GetFloatParam_plyBlock { paramName = Text("speed") }),
                        Show(new Mecanim_GetFloatParam_plyBlock { paramName = Text("blend"), target = Rig(), cacheParam = true }),
                        Show(new Mecanim_GetIntParam_plyBlock { paramName = Text("ammo") }),
                        Show(new Mecanim_GetIntParam_plyBlock { paramName = Text("ammo"), target = Rig(), cacheParam = true }),
                        new Mecanim_Play_plyBlock { stateName = Text("Idle"), target = new GameObject_Value { value = plain } })));
                scene.Run(blox, 2);

                Animator self = hero.GetComponent<Animator>(), other = rig.GetComponent<Animator>();
                // Each request reached its layer: Run on Hero layer 0, Jump on Rig layer 1, Idle
                // on Hero layer 2, and Wave on Rig's layer 0 since no layer was given.
                Assert.True(self.GetCurrentAnimatorStateInfo(0).IsName("Run"));
                Assert.True(other.GetCurrentAnimatorStateInfo(1).IsName("Jump"));
                Assert.True(self.GetCurrentAnimatorStateInfo(2).IsName("Idle"));
                Assert.True(other.GetCurrentAnimatorStateInfo(0).IsName("Wave"));
                Assert.Equal(0.5f, self.speed);
                Assert.Equal(2f, other.speed);
                // The Get Speed blocks run after the setters in the same event, so they return 0.5
                // for Hero and 2 for Rig.
                Assert.Equal(0.5f, Scene.Block<Mecanim_GetSpeed_plyBlock>(blox, 0).value);
                Assert.Equal(2f, Scene.Block<Mecanim_GetSpeed_plyBlock>(blox, 1).value);

                // The Rig blocks with cacheParam set give the same results as Hero's blocks
                // without it.
                Assert.True(self.GetBool("armed") && other.GetBool("armed"));
                Assert.Equal(3f, self.GetFloat("speed"));
                // The damped set moves blend only part of the way toward 1, to 0.2, while the
                // undamped sets land exactly on their values.
                Assert.Equal(0.2f, other.GetFloat("blend"), 5);
                Assert.Equal(7, self.GetInteger("ammo"));
                Assert.Equal(3, other.GetInteger("ammo"));
                // Both triggers still read true through GetBool, since nothing has consumed them
                // yet.
                Assert.True(self.GetBool("fire") && other.GetBool("fire"));

                Assert.True(Scene.Block<Mecanim_GetBoolParam_plyBlock>(blox, 0).value);
                // The Get Bool block reads the fire trigger on Rig as true as well.
                Assert.True(Scene.Block<Mecanim_GetBoolParam_plyBlock>(blox, 1).value);
                Assert.Equal(3f, Scene.Block<Mecanim_GetFloatParam_plyBlock>(blox, 0).value);
                Assert.Equal(0.2f, Scene.Block<Mecanim_GetFloatParam_plyBlock>(blox, 1).value, 5);
                Assert.Equal(7, Scene.Block<Mecanim_GetIntParam_plyBlock>(blox, 0).value);
                Assert.Equal(3, Scene.Block<Mecanim_GetIntParam_plyBlock>(blox, 1).value);

                // Only the Play aimed at Plain fails, since Plain has no Animator.
                Assert.Contains("Error: [Anim/Mecanim/Play] in [Hero/Main/On Start]: The target is invalid.", scene.Log);
            }
        }

        [Fact]
        public void AudioBlocksReadAndSetLoopingPlayingAndMute()
        {
            using (Scene scene = new Scene())
            {
                GameObject hero = scene.Object("Hero", typeof(AudioSource));
                GameObject radio = scene.Object("Radio", typeof(AudioSource));
                GameObject plain = scene.Object("Plain");
                AudioSource self = hero.GetComponent<AudioSource>(), other = radio.GetComponent<AudioSource>();
                // Hero is playing, Radio loops and is muted, so each read block gets a different
                // answer per target.
                self.Play();
                other.loop = true;
                other.mute = true;
                Component_Value Radio() { return new Component_Value { value = other }; }

                // The read blocks come first and see the starting state; the Mute and Set Loop
                // blocks after them flip both values on each target.
                plyBlox blox = scene.Blox(hero, Editor.State("Main",
                    Editor.Event("On Start",
                        Show(new AudioSource_IsLoop_plyBlock()),
                        Show(new AudioSource_IsLoop_plyBlock { target = Radio() }),
                        Show(new AudioSource_IsPlaying_plyBlock()),
                        Show(new AudioSource_IsPlaying_plyBlock { target = Radio() }),
                        new AudioSource_Mute_plyBlock { doWhat = AudioSource_Mute_plyBlock.Do.Mute },
                        new AudioSource_Mute_plyBlock { doWhat = AudioSource_Mute_plyBlock.Do.UnMute, target = Radio() },
                        new AudioSource_SetLoop_plyBlock { val = new Bool_Value { value = true } },
                        new AudioSource_SetLoop_plyBlock { val = new Bool_Value { value = false }, target = Radio() },
                        new AudioSource_Mute_plyBlock { target = new Component_Value { value = plain.transform } })));
                scene.Run(blox, 2);

                // Loop and playing reads return the state set up before the run, not the state the
                // later blocks leave.
                Assert.False(Scene.Block<AudioSource_IsLoop_plyBlock>(blox, 0).value);
                Assert.True(Scene.Block<AudioSource_IsLoop_plyBlock>(blox, 1).value);
                Assert.True(Scene.Block<AudioSource_IsPlaying_plyBlock>(blox, 0).value);
                Assert.False(Scene.Block<AudioSource_IsPlaying_plyBlock>(blox, 1).value);
                Assert.True(self.mute);
                Assert.False(other.mute);
                Assert.True(self.loop);
                Assert.False(other.loop);
                // Plain's transform is a component but not an AudioSource, so the last Mute logs
                // an invalid target.
                Assert.Contains("Error: [Audio/Audio/(un)Mute] in [Hero/Main/On Start]: Target is invalid.", scene.Log);
            }
        }

        [Fact]
        public void CharacterBlocksMoveOverTheGroundAndReportVelocityAndGrounded()
        {
            using (Scene scene = new Scene())
            {
                GameObject hero = scene.Object("Hero", typeof(CharacterController));
                GameObject bot = scene.Object("Bot", typeof(CharacterController));
                GameObject plain = scene.Object("Plain");
                // Both controllers start one unit up, so the first moves happen above the ground.
                hero.transform.position = new Vector3(0f, 1f, 0f);
                bot.transform.position = new Vector3(0f, 1f, 0f);
                GameObject_Value Bot() { return new GameObject_Value { value = bot }; }

                // On Update moves Hero by a fixed motion and Bot by Simple Move every frame, then
                // reads velocity and grounded for both; On Start holds blocks with no motion or
                // speed set or aimed at Plain; Lost aims every block at an empty GameObject_Value.
                plyBlox blox = scene.Blox(hero, Editor.State("Main",
                    Editor.Event("On Update",
                        new CharacterController_Move_plyBlock { motion = new Vector3_Value { value = new Vector3(0.5f, -0.4f, 0f) } },
                        new CharacterController_SimpleMove_plyBlock { speed = new Vector3_Value { value = new Vector3(2f, 5f, 1f) }, target = Bot() },
                        Show(new CharacterController_Velocity_plyBlock()),
                        Show(new CharacterController_isGrounded_plyBlock()),
                        Show(new CharacterController_Velocity_plyBlock { target = Bot() }),
                        Show(new CharacterController_isGrounded_plyBlock { target = Bot() })),
                    Editor.Event("On Start",
                        new CharacterController_Move_plyBlock(),
                        new CharacterController_SimpleMove_plyBlock(),
                        new CharacterController_Move_plyBlock { motion = new Vector3_Value(), target = new GameObject_Value { value = plain } }),
                    Editor.Event("Lost",
                        new CharacterController_Move_plyBlock { motion = new Vector3_Value(), target = new GameObject_Value() },
                        new CharacterController_SimpleMove_plyBlock { speed = new Vector3_Value(), target = new GameObject_Value() },
                        Show(new CharacterController_Velocity_plyBlock { target = new GameObject_Value() }),
                        Show(new CharacterController_isGrounded_plyBlock { target = new GameObject_Value() }))));
                scene.Run(blox, 0);
                // The missing-field errors are already logged once Run returns, before any further
                // frames.
                Assert.Contains("Error: [Character/CharacterController/Move] in [Hero/Main/On Start]: The motion field must be set.", scene.Log);
                Assert.Contains("Error: [Character/CharacterController/Simple Move] in [Hero/Main/On Start]: The speed field must be set.", scene.Log);

                // The Velocity and is Grounded blocks read the controller's own values.
                void ReadsController(GameObject go, int n)
                {
                    CharacterController cc = go.GetComponent<CharacterController>();
                    // Velocity and grounded are compared with the controller's values in the same
                    // frame the blocks last ran.
                    Assert.Equal(cc.velocity, Scene.Block<CharacterController_Velocity_plyBlock>(blox, n).value);
                    Assert.Equal(cc.isGrounded, Scene.Block<CharacterController_isGrounded_plyBlock>(blox, n).value);
                }

                // Frames 3 and 4 run On Update: the hero moves by the block's motion, above the ground.
                scene.Frames(4);
                // Two moves of (0.5, -0.4, 0) from (0, 1, 0) leave Hero at x 1 and y 0.2.
                Assert.Equal(1f, hero.transform.position.x, 4);
                Assert.Equal(0.2f, hero.transform.position.y, 4);
                Assert.False(Scene.Block<CharacterController_isGrounded_plyBlock>(blox, 0).value);
                ReadsController(hero, 0);

                // Frame 5: the move ends on the ground.
                scene.Frames(1);
                Assert.True(Scene.Block<CharacterController_isGrounded_plyBlock>(blox, 0).value);
                ReadsController(hero, 0);

                // Simple Move: 3 frames at the block's speed (2, _, 1).
                Assert.Equal(0.12f, bot.transform.position.x, 4);
                // Simple Move drops the y part and scales by frame time, so x 0.12 over three
                // frames is 0.04 a frame at speed 2, and z 0.06 is half that at speed 1.
                Assert.Equal(0.06f, bot.transform.position.z, 4);
                ReadsController(bot, 1);

                // Logged by the On Start Move aimed at Plain, which has no CharacterController.
                Assert.Contains("Error: [Character/CharacterController/Move] in [Hero/Main/On Start]: The Target is invalid. Could not find any Unity CharacterController on it.", scene.Log);

                // A target that gives no GameObject is an invalid target too.
                blox.RunEvent("Lost");
                // Exactly four matches: each of Lost's four blocks logs the invalid-target message
                // once.
                Assert.Equal(4, scene.Log.FindAll(l => l.EndsWith("/Main/Lost]: The Target is invalid. Could not find any Unity CharacterController on it.")).Count);
            }
        }
    }
}
