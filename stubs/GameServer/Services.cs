// A stand-in for the game's server, not the real server: every service it answers.
namespace GameServer
{
    public static class Services
    {
        public static void RegisterAll(Dispatcher d)
        {
            UserServices.Register(d);
            ParkServices.Register(d);
            PaymentServices.Register(d);
            CardServices.Register(d);
            ProductServices.Register(d);
            ModuleServices.Register(d);
            ProgressServices.Register(d);
            SocialServices.Register(d);
        }
    }
}
