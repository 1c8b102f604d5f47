namespace QualeVex.Security.Cryptography
{
    using Autofac;

    public class CryptographyModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<CryptoFactory>()
                .As<ICryptoFactory>()
                .IfNotRegistered(typeof(ICryptoFactory))
                .SingleInstance();
        }
    }
}
