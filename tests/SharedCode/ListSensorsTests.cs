using System.Linq;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.Utility.Properties;
using SharedCode.UI.Scene.ListSensors;
using Xunit;

namespace Tests.SharedCode
{
    /// <summary>
    /// The sort options of a section's sensor list.
    /// </summary>
    public class ListSensorsTests : IClassFixture<SceneFixture>
    {
        readonly DALServiceManager _dal;
        readonly Section _section;

        public ListSensorsTests()
        {
            SceneFixture.Start();
            _dal = DALServiceManager.UISingleton();
            var project = new Project { Name = "Harbour" };
            Assert.True(_dal.Add(project));
            _section = new Section { Name = "Pier" };
            Assert.True(_dal.AddSectionToProject(_section, project));
        }

        /// <summary>
        /// Tags the sensors (name, created, data updated) and opens the section's list as the
        /// sections page does.
        /// </summary>
        ListSensorsPresenter Open(params (string Name, long Created, long Updated)[] sensors)
        {
            var mac = 0;
            foreach (var (name, created, updated) in sensors)
            {
                var sensor = new Sensor { Name = name, MacAddress = "CC:00:00:00:00:0" + ++mac };
                Assert.True(_dal.AddSensorToSection(sensor, _section));
                _dal.Update(sensor, false);
                sensor.CreatedAt = created;
                sensor.DataUpdatedAt = updated;
                Assert.True(_dal.CommitTransaction());
            }
            var page = new ListSensorsPage(new ListSensorsRouter { DataStore = new ListSensorsInteractor { Section = _section } });
            return (ListSensorsPresenter)page.BindingContext;
        }

        static string[] Names(ListSensorsPresenter presenter)
        {
            return presenter.AllItems.Select(item => item.DBEntity.Name).ToArray();
        }

        [Fact]
        public void NameOrderIsAlphabeticalAndIsRemembered()
        {
            var presenter = Open(("delta", 1, 1), ("alpha", 2, 2), ("charlie", 3, 3), ("bravo", 4, 4));
            AppProperties.Instance().SortPreferences = (int)SortSensor.LAST_TAGGED;

            presenter.Interactor.SortSensorList(SortSensor.NAME);

            Assert.Equal(new[] { "alpha", "bravo", "charlie", "delta" }, Names(presenter));
            Assert.Equal((int)SortSensor.NAME, AppProperties.Instance().SortPreferences);
        }

        [Fact]
        public void LastUpdatedPutsTheNewestDataFirst()
        {
            var presenter = Open(("a", 1, 1700000200), ("b", 2, 1700000300), ("c", 3, 1700000100));

            presenter.Interactor.SortSensorList(SortSensor.LAST_UPDATED);

            Assert.Equal(new[] { "b", "a", "c" }, Names(presenter));
        }

        [Fact]
        public void LastTaggedPutsTheNewestSensorFirst()
        {
            var presenter = Open(("a", 1700000200, 3), ("b", 1700000100, 2), ("c", 1700000300, 1));

            presenter.Interactor.SortSensorList(SortSensor.LAST_TAGGED);

            Assert.Equal(new[] { "c", "a", "b" }, Names(presenter));
        }

        [Fact]
        public void AnEmptyListKeepsTheRememberedOrder()
        {
            var presenter = Open();
            AppProperties.Instance().SortPreferences = (int)SortSensor.LAST_UPDATED;

            presenter.Interactor.SortSensorList(SortSensor.NAME);

            Assert.Empty(presenter.AllItems);
            Assert.Equal((int)SortSensor.LAST_UPDATED, AppProperties.Instance().SortPreferences);
        }
    }
}
