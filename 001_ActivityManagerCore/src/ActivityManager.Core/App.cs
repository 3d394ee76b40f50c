/*
 * Registers the app's services as singletons in the MvvmCross container and makes the landing view
 * model the first screen. Some services are built here at once; the rest are built on first
 * resolve, taking their constructor arguments from the same container.
 */
using ActivityManager.Core.API.APIService;
using ActivityManager.Core.Configuration;
using ActivityManager.Core.InternalServices;
using ActivityManager.Core.InternalServices.Archive;
using ActivityManager.Core.InternalServices.Caching;
using ActivityManager.Core.InternalServices.Logs;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.InternalServices.Storage;
using ActivityManager.Core.InternalServices.SynchronizationService;
using ActivityManager.Core.InternalServices.Translation.Model;
using ActivityManager.Core.ViewModels;
using AutoMapper;
using MvvmCross;
using MvvmCross.ViewModels;

namespace ActivityManager.Core
{
    /// <summary>The Core app: registers the project's services and starts on the Landing page.</summary>
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            var ioc = Mvx.IoCProvider;
            // The AutoMapper configuration is compiled once here, and every consumer of IMapper
            // shares the resulting mapper.
            ioc.RegisterSingleton<IMapper>(new MapperConfiguration(cfg => cfg.AddProfile<AutoMapperProfile>()).CreateMapper());
            ioc.RegisterSingleton<IFileSystemService>(new FileSystemService());
            // Lazy singletons are built on first resolve, so a dependency such as
            // IFileSystemService for ArchiveService only has to be registered by then.
            ioc.LazyConstructAndRegisterSingleton<IArchiveService, ArchiveService>();
            ioc.LazyConstructAndRegisterSingleton<ISharedVariables, SharedVariables>();
            ioc.RegisterSingleton<IInMemoryCache<TranslationModel>>(new InMemoryCache<TranslationModel>());
            ioc.LazyConstructAndRegisterSingleton<IAPIService, APIService>();
            ioc.LazyConstructAndRegisterSingleton<ITranslationService, InMemoryCacheTranslationService>();
            ioc.LazyConstructAndRegisterSingleton<ILogReaderService, LogReaderService>();
            ioc.RegisterSingleton<IConnectivityService>(new ConnectivityService());

            RegisterAppStart<LandingViewModel>();
        }
    }
}
