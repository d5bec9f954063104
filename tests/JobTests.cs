using System.Linq;
using Crusher;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class JobTests : GameTest
    {
        [Fact]
        public void Start_LoadsFirstOreAndShowsCash()
        {
            Assert.True(Facebook.Unity.FB.IsInitialized);
            Assert.Equal("Coal", Player.CurrentOre.name);
            Assert.NotNull(Player.InAppManager.ExtensionProvider);
            Run("wait 0.2");
            Assert.Contains("0.000", Get<TextMeshProUGUI>("Cash").text);
        }
    }
}
