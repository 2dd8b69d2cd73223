// The namespace named by the using lines of SFGooGlobals.cs and SFGooLevelLoader.cs; the logging
// types they use (SFDebug, SFLogTypes) are global, so it holds nothing.
namespace Common.Scripts.Loggging
{
}
