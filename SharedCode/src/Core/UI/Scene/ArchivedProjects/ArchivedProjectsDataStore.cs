/*
 * Read-only sequence of the projects the archived project list holds.
 */
using System.Collections.Generic;
using Core.DAL.DBModel;
using SharedCode.UI.Models;

namespace Core.UI.Scene.ArchivedProjects
{
    public interface ArchivedProjectsDataStore
    {
        IEnumerable<Project> DataList { get; }
	}
}
