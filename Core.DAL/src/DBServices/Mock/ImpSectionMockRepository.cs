/*
 * In-memory Section repository whose UUID lookup searches the sections nested inside every stored
 * Project, not the Section list it holds.
 */
using System;
using System.Collections.Generic;
using Core.DAL.DBModel;
using System.Linq;
using Core.Utility;
using System.Linq.Expressions;
using Realms;

namespace Core.DAL.DBServices.Mock
{
    public class ImpSectionMockRepository : ImpMockBaseRepository<Section>
    {
        private List<Section> MockDb;
        public ImpSectionMockRepository()
        {
            MockDb = MockDB<Section>.Instance.db;

        }

        public override Section FindByUUID(string uuid)
        {
            try
            {
                // Flattens each project's Sections and keeps only those with the UUID. First
                // throws when none match, and the catch logs that and returns null.
                var section = MockDB<Project>.Instance.db.SelectMany(c => c.Sections, (c, m) => new { c, m })
                .Where(x => x.m.UUID == uuid)
                .Select(x => x.m);

                return section.First();
            }
            catch(Exception e)
            {
                Logger.Debug(e);
                return null;
            }

        }
    }
}
