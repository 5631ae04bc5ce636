
namespace Zallelia.Mynos
{
    public interface ISystem
    {
        void InitSystem(IGame game);
        void UpdateSystem(float dt);
    }
}
