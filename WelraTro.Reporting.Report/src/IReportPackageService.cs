using System;
using System.Collections.Generic;

namespace WelraTro.Reporting.Report
{
    /// <summary>
    /// Provides report package services.
    /// </summary>
    public interface IReportPackageService
    {
        /// <summary>
        /// Gets the report ids included in report packages.
        /// </summary>
        /// <param name="packageIds">The package ids.</param>
        /// <returns>Returns IEnumerable Report Ids IncludedIn ReportPackages</returns>
        IEnumerable<Guid> GetReportIdsInPackages(IEnumerable<Guid> packageIds);

        /// <summary>
        /// Return report packages for given workspace ids
        /// </summary>
        /// <param name="includedCategories">List of workspace Ids</param>
        /// <param name="modelId">Model Id</param>
        /// <returns>Returns IEnumerable report packages for given packages</returns>
        IEnumerable<ReportPackage> GetReportPackages(IEnumerable<LibraryWorkspace> includedCategories, Guid? modelId = null);

        /// <summary>
        /// Gets a report package by id.
        /// </summary>
        /// <param name="id">The report package id.</param>
        /// <param name="includeLibraryItemIds">if set to <c>true</c> populates the library item ids.</param>
        /// <returns>Returns report package object for given id</returns>
        ReportPackage GetReportPackage(Guid id, bool includeLibraryItemIds = false);

        /// <summary>
        /// Creates a report package from the specified library item ids.
        /// </summary>
        /// <param name="packageName">Name of the package.</param>
        /// <param name="libraryItemIds">The ids of library items to be included in the new report package.</param>
        /// <returns>Returns ReportPackage with given libraryItemIds</returns>
        ReportPackage CreateReportPackage(string packageName, IEnumerable<Guid> libraryItemIds);

        /// <summary>
        /// Adds a library item to an existing report package
        /// </summary>
        /// <param name="reportPackageId">The ids of library items to be added in existing report package</param>
        /// <param name="libraryItemIds">id of library item to be added in existing report package</param>
        /// <returns>Returns ReportPackage object after adding library items</returns>
        ReportPackage AddLibraryItemToExistingReportPackage(Guid reportPackageId, IEnumerable<Guid> libraryItemIds);

        /// <summary>
        /// remove a library item to an existing report package
        /// </summary>
        /// <param name="packageId">The ids of pagkage id to removed library items from existing reportpackage</param>        
        void RemoveLibraryItemFromReportPackage(Guid libraryItemId, Guid? packageId = null);

        /// <summary>
        /// Returns all packages that contain the given library item. 
        /// Only the current user's packages are returned unless excludeCurrentUsersPackages is true
        /// </summary>
        IEnumerable<ReportPackage> GetReportPackages(Guid libraryItemId, bool excludeCurrentUsersPackages);

        /// <summary>
        /// Removes a library item from all report packages
        /// </summary>
        void RemoveLibraryItemFromReportPackages(Guid libraryItemId);

        /// <summary>
        /// Removes the given library items from all report packages.
        /// </summary>
        void RemoveLibraryItemsFromReportPackages(IEnumerable<Guid> libraryItemIds);

        /// <summary>
        /// Deletes a report package.
        /// </summary>
        /// <param name="id">Report Package id.</param>
        void DeleteReportPackage(Guid id);

        /// <summary>
        /// Removes report report Items From Report Package .
        /// </summary>
        void RemoveLibraryItemsFromReportPackage(Guid packageId);

        /// <summary>
        /// Return library item ids for given packages
        /// </summary>
        /// <param name="packageIds">List of package Ids</param>
        /// <returns>Returns IEnumerable library item ids for given packages</returns>
        IEnumerable<Guid> GetLibraryItemIdsInPackages(IEnumerable<Guid> packageIds);

        /// <summary>
        /// Returns all packages that contain the given library item. 
        /// This function ignores the Current user.
        /// </summary>
        IEnumerable<Guid> GetAllPackageIdsIncludingLibraryItem(Guid libraryItemId);

        /// <summary>
        /// Returns all packages that contain the given library items. 
        /// This function ignores the Current user.
        /// </summary>
        IEnumerable<ReportPackageLibraryItem> GetAllPackagesIncludingLibraryItem(IEnumerable<Guid> libraryItemIds);

        /// <summary>
        /// Returns the ids of the report package contexts that reference the given library item, as
        /// a collection so callers can count or reuse it without enumerating again.
        /// </summary>
        ICollection<Guid> GetReportPackageContextIdsForLibraryItem(Guid libraryItemId);
    }
}
