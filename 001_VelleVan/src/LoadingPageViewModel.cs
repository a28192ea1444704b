/*
 * Holds a bindable LayoutState for a page, which starts as Loading. Three methods set it, and
 * completeLoading marks a finished load as Empty.
 */
using Xamarin.CommunityToolkit.UI.Views;

namespace VelleVan
{
    public class LoadingPageViewModel : BasePageViewModel {
        private LayoutState _currentState = LayoutState.Loading;
        public LayoutState currentState {
            get {
                return _currentState;
            }
            set {
                SetProperty(ref _currentState, value);
            }
        }

        public void isLoading() {
            currentState = LayoutState.Loading;
        }

        /// <summary>
        /// A finished load is reported as Empty, not as a content state.
        /// </summary>
        public void completeLoading() {
            currentState = LayoutState.Empty;
        }

        public void customState(LayoutState state) { 
            currentState = state; 
        }
    }
}
