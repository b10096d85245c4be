using System;
using System.Linq;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Scene.ListProjects;
using Core.UI.Views;
using Xamarin.Forms;
using Xunit;

namespace Tests.SharedCode
{
    /// <summary>
    /// The search of the projects page: what is typed in its search bar and sent filters the
    /// listed projects by name.
    /// </summary>
    public class ListProjectsTests : IClassFixture<SceneFixture>
    {
        // Names of this test's projects start with a word no other project has.
        readonly string _tag = "p" + Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly Project[] _projects;
        readonly ListProjectsPresenter _presenter;
        readonly SearchBar _searchBar;

        public ListProjectsTests()
        {
            SceneFixture.Start();
            var dal = DALServiceManager.UISingleton();
            _projects = new[] { "Bridge north", "BRIDGE south", "Dam" }.Select(name => new Project { Name = _tag + " " + name }).ToArray();
            foreach (var project in _projects)
            {
                Assert.True(dal.Add(project));
            }
            var page = new ListProjectsPage();
            _presenter = (ListProjectsPresenter)page.BindingContext;
            _searchBar = page.FindByName<SearchBar>("SearchFor");
        }

        void Search(string text)
        {
            _searchBar.Text = text;
            ((ISearchBarController)_searchBar).OnSearchButtonPressed();
        }

        string[] Listed()
        {
            return _presenter.AllItems.Select(item => item.DBEntity.UUID).ToArray();
        }

        [Fact]
        public void SearchKeepsTheNamesHoldingTheTextInAnyCase()
        {
            Search("  " + _tag.ToUpperInvariant() + " bridge ");

            Assert.Equal(new[] { _projects[0].UUID, _projects[1].UUID }.OrderBy(u => u), Listed().OrderBy(u => u));
            Assert.True(_presenter.IsListVisible);
        }

        [Fact]
        public void BlankSearchListsEveryProjectAgain()
        {
            Search(_tag + " Dam");
            Assert.Equal(new[] { _projects[2].UUID }, Listed());

            Search("   ");

            Assert.Subset(Listed().ToHashSet(), _projects.Select(p => p.UUID).ToHashSet());
        }

        [Fact]
        public void SearchWithoutMatchHidesTheList()
        {
            Search(_tag + " tunnel");

            Assert.Empty(Listed());
            Assert.False(_presenter.IsListVisible);
        }

        [Fact]
        public void CheckboxOfAProjectOnTheTransferPageTicksIt()
        {
            // A guest may not transfer: the page says so in an alert that nobody answers here, so
            // the alerts of an earlier app start (App.OnStart subscribes them) stay off.
            Core.UI.MessagingManager.Instance().UnsubscribeSendMessageEvent();
            var page = new MigrationPage();
            var list = page.FindByName<ListView>("listActivemigrationprojects");
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var row = (ViewCell)Enumerable.Range(0, rows.Count).Select(i => rows[i]).Single(cell => ((Core.UI.Models.MigrationProjectCell)cell.BindingContext).DBEntity.UUID == _projects[2].UUID);
            var checkbox = row.View.LogicalChildren.OfType<Image>().Last();

            checkbox.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(checkbox);

            Assert.True(((Core.UI.Models.MigrationProjectCell)row.BindingContext).IsChecked);
        }
    }
}
