/*
 * Data the project list is opened with: a read-only project sequence, an open mode, a gradient and
 * the NavigatedFrom screen name.
 */
using System.Collections.Generic;
using Core.DAL.DBModel;
using SharedCode.UI.Models;

namespace Core.UI.Scene.ListProjects
{
    public interface ListProjectsDataStore
    {
        IEnumerable<Project> Projects { get; }
        OpenType OpenFor { get; set; }

        Gradient Gradient { get; set; }
        string NavigatedFrom { get; set; }

    }
}
