/*
 * In-memory Sensor repository that finds sensors by walking the stored projects, then their
 * sections, then each section's sensors.
 */
using System;
using Core.DAL.DBModel;
using System.Linq;
using Core.Utility;
using System.Linq.Expressions;
using Realms;

namespace Core.DAL.DBServices.Mock
{
    public class ImpSensorMockRepository : ImpMockBaseRepository<Sensor>
    {
        public ImpSensorMockRepository()
        {
        }

        public override Sensor FindByUUID(string uuid)
        {
            try
            {
                // Two SelectMany steps flatten projects into sections and sections into sensors.
                // When no sensor matches, First throws InvalidOperationException, which is logged
                // and returned as null.
                var entities = MockDB<Project>.Instance.db.SelectMany(c => c.Sections, (c, m) => new { c, m }).Where(x => true)
                .Select(x => x.m).SelectMany(c => c.Sensors, (c, m) => new { c, m }).Where(x => x.m.UUID == uuid)
                .Select(x => x.m);

                return entities.First();
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                return null;
            }


        }
    }
}
