// Stand-in for Unity UI Extensions: UIParticleSystem (drives its ParticleSystem) and ScrollSnapBase (pages = children of the ScrollRect's content).
namespace UnityEngine.UI.Extensions
{
	[RequireComponent(typeof(ParticleSystem))]
	public class UIParticleSystem : MonoBehaviour
	{
		public void Play() => GetComponent<ParticleSystem>().Play();
		public void Stop() => GetComponent<ParticleSystem>().Stop();
	}

	[RequireComponent(typeof(ScrollRect))]
	public class ScrollSnapBase : MonoBehaviour
	{
		int mCurrentPage;

		protected virtual void Start() => GoToScreen(0);

		public void NextScreen() => GoToScreen(mCurrentPage + 1);

		// Pages outside the content are ignored; the scroll position is the page's share of the content.
		public void GoToScreen(int pScreen)
		{
			ScrollRect lScroll = GetComponent<ScrollRect>();
			int lScreens = lScroll.content.childCount;
			if (pScreen < 0 || pScreen >= lScreens) return;
			mCurrentPage = pScreen;
			lScroll.horizontalNormalizedPosition = lScreens > 1 ? (float)pScreen / (lScreens - 1) : 0f;
		}
	}
}
