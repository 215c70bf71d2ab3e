/*
 * A wizard page whose text is its page name, exposed read-only as WelcomeText for binding.
 */
using MideRa.ViewModel;
using System;

namespace MideRa.ViewModel
{
	class WelcomePage : MideRaPage
	{
		public WelcomePage(MideRa wizard, String welcomeText)
			: base(wizard)
		{
            this.PageName = welcomeText;
		}

		public String WelcomeText
		{
			get
			{
				return this.PageName;
			}
		}
	}
}
