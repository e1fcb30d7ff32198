/*
 * Wraps one local RenderInfo in a public field set by the constructor.
 */
namespace WelvoRix.Core
{
    public class TestVideoRenderInfo
    {
        public RenderInfo _localrender;

        public TestVideoRenderInfo(RenderInfo local)
        {
            _localrender = local;
        }
    }

}
