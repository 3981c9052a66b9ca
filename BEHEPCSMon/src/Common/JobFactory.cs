/*
 * Lets FluentScheduler get each scheduled job from the service provider it is given, which is the
 * SimpleInjector container in Startup, so jobs are built with their registered dependencies.
 */
namespace BEHEPCSMon.Common
{
    using FluentScheduler;
    using System;

    public class JobFactory : IJobFactory
    {
        private readonly IServiceProvider serviceProvider;

        public JobFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public IJob GetJobInstance<T>() where T : IJob
        {
            return serviceProvider.GetService(typeof(T)) as IJob;
        }
    }
}
