using System.Collections.Generic;
using plyBloxKit;
using UnityEngine;
using Xunit;

namespace plyBloxKit.Tests
{
    public class BloxTests
    {
        static Debug_plyBlock Say(string text)
        {
            Debug_plyBlock debug = new Debug_plyBlock();
            debug.val = new String_Value { value = text };
            return debug;
        }

        [Fact]
        public void SavedStateLoadsAndRunsItsStartEvent()
        {
            using (Scene scene = new Scene())
            {
                plyBlox blox = scene.Blox("Hero", Scene.State("Main", Scene.Event("On Start", Say("hello"))));
                scene.Run(blox, 2);
                Assert.Contains("Log: hello", scene.Log);
            }
        }
    }
}
