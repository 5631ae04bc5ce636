namespace Zallelia.Mynos
{
    public interface IGame
    {
        EventManager EventManager
        {
            get;
        }

        SystemManager SystemManager
        {
            get;    
        }
    }
}
