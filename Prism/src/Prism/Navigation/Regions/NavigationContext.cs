/*
 * Immutable bundle of navigation service, target Uri and parameters handed to INavigationAware
 * view models. The two-argument constructor supplies an empty NavigationParameters, so Parameters
 * is not null on that path.
 */
using System;
using Prism.Navigation;

namespace Prism.Navigation.Regions
{
    public class NavigationContext
    {
        public NavigationContext(IRegionNavigationService navigationService, Uri uri)
            : this(navigationService, uri, new NavigationParameters())
        {
        }

        public NavigationContext(IRegionNavigationService navigationService, Uri uri, INavigationParameters parameters)
        {
            NavigationService = navigationService;
            Uri = uri;
            Parameters = parameters;
        }

        public IRegionNavigationService NavigationService { get; }

        public Uri Uri { get; }

        public INavigationParameters Parameters { get; }
    }
}
