using Xunit;

namespace VelleVan.Tests
{
    public class SignInTests
    {
        [Fact]
        public void StudentSignsInAndHomeShowsTheirName()
        {
            var p = TestApp.SignedIn();
            var screen = p.Screen();

            Assert.DoesNotContain("== Login ==", screen);
            Assert.Contains("Amy Chen", screen);
            Assert.Contains("CMS Updated", screen);
        }
    }
}
