using System;
using System.Data;
using System.Linq;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.model;
using evranex.com.magic.vm;
using Xunit;

namespace Program.Tests
{
    // The view models behind the library screen's sort box and collections popup (the boxes
    // themselves need WPF). Config and DatabaseManager are shared, so this runs in the "Database"
    // collection.
    [Collection("Database")]
    public class LibraryViewsTests
    {
        // The sort box's options are the ones the sign-in's settings allow, in SortType order.
        [Fact]
        public void SortOptions_AreTheOnesTheSignInSettingsAllow()
        {
            bool bOldExplore = ComponentVisibilityManager.Instance.ExploreViewVisibility;
            bool bOldAuthor = ComponentVisibilityManager.Instance.AuthorSortVisbility;
            try
            {
                // As LoginVM.SetVisiBility hands them on: sorting, product order, title, lexile, recent, author.
                Config.UpdateSortVisibilty(true, true, true, false, true, true);
                ComponentVisibilityManager.Instance.AuthorSortVisbility = true;
                ComponentVisibilityManager.Instance.ExploreViewVisibility = false;
                SortingVM.Instance.RepopulateSortList();
                Assert.Equal(new[] { SortType.PRODUCT_ORDER, SortType.TITLE, SortType.AUTHOR, SortType.RECENT }, SortingVM.Instance.Items.Select(i => i.Type));

                // With the explore view the theme order is left out; without AuthorSortVisbility, author.
                ComponentVisibilityManager.Instance.ExploreViewVisibility = true;
                ComponentVisibilityManager.Instance.AuthorSortVisbility = false;
                SortingVM.Instance.RepopulateSortList();
                Assert.Equal(new[] { SortType.TITLE, SortType.RECENT }, SortingVM.Instance.Items.Select(i => i.Type));
            }
            finally
            {
                ComponentVisibilityManager.Instance.ExploreViewVisibility = bOldExplore;
                ComponentVisibilityManager.Instance.AuthorSortVisbility = bOldAuthor;
            }
        }

        // A database from the shipped schema.sql holding two collections, opened by DatabaseManager,
        // and a CollectionsViewModel reading it (a new one: the shared instance may be another database's).
        private static CollectionsViewModel OpenCollections()
        {
            DatabaseSchemaTests.OpenSchemaDatabase("insert into Product_Collection values (1, 'Grammar', 1), (2, 'Poems', 1);"
                + "insert into Product_Collection_Details values (1, '1001'), (2, '1002');");
            return (CollectionsViewModel)Activator.CreateInstance(typeof(CollectionsViewModel), true);
        }

        // A collection's Delete (the popup's delete button) removes it and its books from the
        // database and from the list.
        [Fact]
        public void DeletingACollection_RemovesItsRowsAndItsEntry()
        {
            CollectionsViewModel vm = OpenCollections();
            try
            {
                Assert.Equal(new[] { "All Books", "Grammar", "Poems" }, vm.CollectionItems.Select(c => c.Name));

                vm.CollectionItems[1].Delete.Execute(null);

                Assert.Equal(new[] { "All Books", "Poems" }, vm.CollectionItems.Select(c => c.Name));
                DataRowCollection rows = DatabaseManager.Instance.FetchAllProductCollections().Tables["product_collection"].Rows;
                Assert.Equal("Poems", Assert.Single(rows.Cast<DataRow>())["collection_name"].ToString());
                Assert.Equal(0, DatabaseManager.Instance.GetProductsForCollection(1).Tables[0].Rows.Count);
                Assert.Equal(1, DatabaseManager.Instance.GetProductsForCollection(2).Tables[0].Rows.Count);
            }
            finally
            {
                DatabaseManager.Instance.CloseConnection();
            }
        }

        // Renaming (Edit, then Save) to a name another collection has (in any case), to an
        // empty name or to "All Books" writes nothing and puts the stored names back.
        [Fact]
        public void RenamesToATakenOrEmptyName_AreUndoneOnSave()
        {
            CollectionsViewModel vm = OpenCollections();
            try
            {
                vm.EditClick.Execute(null);
                Assert.True(vm.CollectionItems[1].InEditMode && !vm.CollectionItems[0].InEditMode);
                vm.CollectionItems[1].Name = "poems";
                vm.CollectionItems[2].Name = "all books";
                vm.SaveClick.Execute(null);

                Assert.Equal(new[] { "All Books", "Grammar", "Poems" }, vm.CollectionItems.Select(c => c.Name));
                Assert.False(vm.CollectionItems[1].InEditMode);
                Assert.True(vm.IsEditButtonVisible && vm.IsNewButtonEnable);

                vm.EditClick.Execute(null);
                vm.CollectionItems[2].Name = "";
                vm.SaveClick.Execute(null);
                Assert.Equal("Poems", vm.CollectionItems[2].Name);
            }
            finally
            {
                DatabaseManager.Instance.CloseConnection();
            }
        }
    }
}
