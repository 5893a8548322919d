// Stand-in for the state interfaces of the editor's core library (Dravevio.NextGenAP.Core.Io).
namespace Dravevio.NextGenAP.Core.Io
{
    public interface IState
    {
    }

    public interface IStateExtractable
    {
    }
}
