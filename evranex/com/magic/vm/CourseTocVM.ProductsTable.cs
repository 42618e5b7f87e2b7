/*
 * Adds a product to the course table-of-contents list `PVM` and keeps the local product database
 * in step with it. `AddItemToProductsTable` looks the product up first. An unknown product is
 * stored with its update flags cleared. A known product is merged instead: `CopyProductInfo` takes
 * the fresh fields, `UpdateForceAndOptionalUpdate` settles the optional/force flags,
 * `UpdateProductInDB` writes them, and the list entry is refreshed or created. Runtime UI state
 * such as downloading, paused or archiving flags comes from the matching entry in
 * `ProductsViewModel.Instance.Products`. `GetActualProductViewModel` picks the view model subclass
 * from the product type.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Linq.Expressions;
using evranex.com.magic.model;
using evranex.com.magic.vo;
using evranex.com.magic.enums;

using MvvmFoundation.Wpf;
using System.Windows.Input;

using evranex.com.magic.vm;
using evranex.com.magic.config;
using evranex.com.utils;


namespace evranex.com.magic.vm
{
   public partial class CourseTocVM: ObservableObject
    {
        /// <summary>
        /// The incoming product drives everything, and three branches follow: not in the database,
        /// in the database and in `PVM`, or in the database but not yet in `PVM`.
        /// </summary>
        private void AddItemToProductsTable(Product product)
        {
            try
            {
                                
                // The ID is wrapped in single quotes, so ID abc is passed as 'abc' to both
                // `FetchProductInfo` and `FetchUpdatedProduct`.
                string productId = string.Format("'{0}'", product.ID);

                // This row set is read before any update and is later handed to
                // `UpdateForceAndOptionalUpdate`, so the stored flags it sees are the ones from
                // before this call.
                DataSet objDS = DatabaseManager.Instance.FetchProductInfo(productId);
                if (objDS.Tables["Products"].Rows.Count <= 0)
                {
                    // this will ensure back to back launch of products
                    product.ForceUpdate = false;
                    product.OptionalUpdate = false;
                    // The modification time is stamped before the insert, so the stored row
                    // carries it.
                    product.ModifiedDate = CommonUtil.GetCurrentDateTime();
                    DatabaseManager.Instance.Add(product);
                    // The expiry period is worked out only after the view model is built, then
                    // assigned before the entry joins the list.
                    ProductViewModel ret = GetActualProductViewModel(product);
                    ret.ExpiryPeriod = ret.GetExpiryPeriod();
                    PVM.Add(ret);
                }
                else
                {
                    // The product is already stored; whether it is already shown decides between
                    // refreshing an entry and adding a new one.
                    ProductViewModel item = PVM.Find((x) => { return x.ID == product.ID; });

                    if (item != null)
                    {
                        // update the product in db and update the view with latest values from db.
                        Product objProduct = DatabaseManager.Instance.FetchUpdatedProduct(productId);
                        // The argument order matters: the stored `objProduct` is the target and
                        // the incoming `product` is the source.
                        CopyProductInfo(objProduct, product);
                        UpdateForceAndOptionalUpdate(objDS, objProduct, product);
                        // this will ensure back to back launch of products
                        UpdateProductInDB(objProduct);

                        // Keeps the Optional / Force update cases from being lost after a Library reload
                        var foundProduct = ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == product.ID);
                        // When the library holds the same ID, its runtime state is copied onto the
                        // list entry first. `UpdateItem` does not touch those fields, so they
                        // survive the refresh.
                        if(foundProduct != null)
                        {
                            CopyPropertiesOtherThanDB(foundProduct, item);

                            GetActualProductViewModel(objProduct);

                            // `UpdateItem` overwrites the entry's stored fields, including the
                            // update flags just settled on `objProduct`.
                            UpdateItem(item, objProduct);
                        }
                        else
                        {
                            GetActualProductViewModel(objProduct);
                            UpdateItem(item, objProduct);
                        }
                    }
                    else
                    {
                        // Stored but not shown: a new list entry is built from the merged database
                        // product rather than from the incoming one.
                        Product objProduct = DatabaseManager.Instance.FetchUpdatedProduct(productId);
                        CopyProductInfo(objProduct, product);
                        UpdateForceAndOptionalUpdate(objDS, objProduct, product);
                        // this will ensure back to back launch of products
                        UpdateProductInDB(objProduct);

                        

                        // updating Optional
                        var foundProduct = ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == product.ID);
                        if(foundProduct != null)
                        {
                            // The library's runtime state is copied onto the `Product` itself, so
                            // the view model built below starts from a product carrying that
                            // state.
                            CopyPropertiesOtherThanDB(foundProduct, objProduct);
                        }

                        

                        ProductViewModel ret = GetActualProductViewModel(objProduct);
                        ret.ExpiryPeriod = ret.GetExpiryPeriod();
                        PVM.Add(ret);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a failed boolean decode, is only logged. Database writes
                // made before the failure are kept, and `PVM` may lack the entry.
                HandleException.ExceptionLogging(Config.LogFile, "CourseTocVM :: AddItemToProductsTable() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Persists only the two update flags, the version and the reader theme ID, keyed by
        /// product ID. All other changed fields stay in memory.
        /// </summary>
        private void UpdateProductInDB(Product oldProduct)
        {
            DatabaseManager.Instance.UpdateProduct(oldProduct.OptionalUpdate, oldProduct.ForceUpdate, oldProduct.Version, oldProduct.ReaderThemeID, oldProduct.ID);
        }

        /// <summary>
        /// Copying all the properties from Product to ProductVm, except those properties having static resource or no big value.
        /// </summary>
        private void UpdateItem(ProductViewModel item, Product objProduct)
        {
            // Runtime flags such as `IsDownloading`, `IsPaused` or `Selected` are not in this
            // list, so values set earlier by `CopyPropertiesOtherThanDB` are kept.
            item.ID = objProduct.ID;
            item.Name = objProduct.Name;
            item.Author = objProduct.Author;
            item.ListImagePath = objProduct.ListImagePath;
            item.GridImagePath = objProduct.GridImagePath;
            item.ThumbnailHeight = objProduct.ThumbnailHeight;
            item.ThumbnailWidth = objProduct.ThumbnailWidth;
            item.Description = objProduct.Description;
            item.ISBN10 = objProduct.ISBN10;
            item.ISBN13 = objProduct.ISBN13;
            item.ReadingLevel = objProduct.ReadingLevel;
            item.UDID = objProduct.UDID;
            item.ProductServerPath = objProduct.ProductServerPath;
            item.Subject = objProduct.Subject;
            item.Subject2 = objProduct.Subject2;
            item.RenderMetadata = objProduct.RenderMetadata;
            item.IsDownloaded = objProduct.IsDownloaded;
            item.IsProductExtracted = objProduct.IsProductExtracted;
            item.ProductPath = objProduct.ProductPath;
            item.ProductMenuVisibility = objProduct.ProductMenuVisibility;
            item.DownloadedSize = objProduct.DownloadedSize;
            item.TotalSize = objProduct.TotalSize;
            item.Type = objProduct.Type;
            item.LaunchToolId = objProduct.LaunchToolId;
            item.LaunchToolType = objProduct.LaunchToolType;
            item.PssUpdatePswdVisibility = objProduct.PssUpdatePswdVisibility;
            item.ModifiedDate = objProduct.ModifiedDate;
            item.CollectionChangable = objProduct.CollectionChangable;
            item.SysDate = objProduct.SysDate;
            item.SubStartDate = objProduct.SubStartDate;
            item.SubExpiryDate = objProduct.SubExpiryDate;
            item.Key = objProduct.Key;            
            item.DownloadedPercentage = objProduct.DownloadedPercentage;
            item.ProductOrder = objProduct.ProductOrder;
            item.OptionalUpdate = objProduct.OptionalUpdate;
            item.ForceUpdate = objProduct.ForceUpdate;
            item.UpdateType = objProduct.UpdateType;
            item.Version = objProduct.Version;
            item.KeyWords = objProduct.KeyWords;
            item.ReaderThemeID = objProduct.ReaderThemeID;
            item.ReaderThemeVersion = objProduct.ReaderThemeVersion;
            item.ListProductFilters = objProduct.ListProductFilters;
            item.ResourceType = objProduct.ResourceType;
            item.Folder = objProduct.Folder;
            item.Parent = objProduct.Parent;
            item.Favourite = objProduct.Favourite;
            item.Assigned = objProduct.Assigned;
            item.Genre = objProduct.Genre;
            item.LexileLevel = objProduct.LexileLevel;
            item.DraReadingLevel = objProduct.DraReadingLevel;
            item.GuidedReadingLevel = objProduct.GuidedReadingLevel;
            item.Language = objProduct.Language;
            item.GradeFrom = objProduct.GradeFrom;
            item.GradeTo = objProduct.GradeTo;
            item.GradeLevel = objProduct.GradeLevel;
            item.BookType = objProduct.BookType;
            item.Publisher = objProduct.Publisher;
            item.ReadingEarly = objProduct.ReadingEarly;
            item.TCMReadingLevel = objProduct.TCMReadingLevel;
            item.AgeFrom = objProduct.AgeFrom;
            item.AgeTo = objProduct.AgeTo;
            item.CourseId = objProduct.CourseId;
            item.IsPrintable = objProduct.IsPrintable;
            item.IsDownloadable = objProduct.IsDownloadable;
        }
        /// <summary>
        /// Copies from the first argument to the second: the parameter named `objProduct` is the
        /// source and `item` is the target.
        /// </summary>
        private void CopyPropertiesOtherThanDB(ProductViewModel objProduct,ProductViewModel item)
        {
            item.ShowAnimation = objProduct.ShowAnimation;
                 item.IsDownloading = objProduct.IsDownloading;
            item.IsPaused = objProduct.IsPaused;
            item.IsPreProcessing = objProduct.IsPreProcessing;
            item.IsReaderThemeDownloading = objProduct.IsReaderThemeDownloading;
            item.Selected = objProduct.Selected;
            item.ExpiryPeriodVisibility = objProduct.ExpiryPeriodVisibility;
            item.IsArchived = objProduct.IsArchived;
            item.IsRedownloaded = objProduct.IsRedownloaded;
            item.Archiving = objProduct.Archiving;
            item.CancelLocalFileDownload = objProduct.CancelLocalFileDownload;

            item.PreProcessingMsg = objProduct.PreProcessingMsg;
        }
        /// <summary>
        /// Same copy as the overload above, but onto a `Product`, whose visibility property is
        /// spelled `ExpirtyPeriodVisibility`.
        /// </summary>
        private void CopyPropertiesOtherThanDB(ProductViewModel objProduct,Product product)
        {
            product.ShowAnimation = objProduct.ShowAnimation;
            product.IsDownloading = objProduct.IsDownloading;
            product.IsPaused = objProduct.IsPaused;
            product.IsPreProcessing = objProduct.IsPreProcessing;
            product.IsReaderThemeDownloading = objProduct.IsReaderThemeDownloading;
            product.Selected = objProduct.Selected;
            product.ExpirtyPeriodVisibility = objProduct.ExpiryPeriodVisibility;
            product.IsArchived = objProduct.IsArchived;
            product.IsRedownloaded = objProduct.IsRedownloaded;
            product.Archiving = objProduct.Archiving;
            product.CancelLocalFileDownload = objProduct.CancelLocalFileDownload;

            product.PreProcessingMsg = objProduct.PreProcessingMsg;
        }
        /// <summary>
        /// Copies from `newProduct` into `oldProduct`, the opposite of what the names suggest. It
        /// then pushes the reader theme onto the library entry with the same ID.
        /// </summary>
        private void CopyProductInfo(Product oldProduct, Product newProduct)
        {
            oldProduct.LibraryType = newProduct.LibraryType;
            oldProduct.MBID = newProduct.MBID;
            oldProduct.TocID = newProduct.TocID;
            oldProduct.Name = newProduct.Name;
            oldProduct.ReaderThemeID = newProduct.ReaderThemeID;
            oldProduct.ReaderThemeVersion = newProduct.ReaderThemeVersion;

            // The type tested is the stored product's type. For other types the stored server path
            // is kept.
            if (oldProduct.Type == ProductType.WEB_LINK || oldProduct.Type == ProductType.LINK || oldProduct.Type == ProductType.IWB)
                oldProduct.ProductServerPath = newProduct.ProductServerPath; // For link having {uid} we are getting from TOC API for every time on launch so updating in catalog

            // Only the reader theme ID and version are mirrored to the library entry. The other
            // copied fields are not.
            ProductViewModel p = ProductsViewModel.Instance.Products.FirstOrDefault(a => a.ID == oldProduct.ID);
            if (p != null)
            {
                p.ReaderThemeID = oldProduct.ReaderThemeID;
                p.ReaderThemeVersion = oldProduct.ReaderThemeVersion;
            }
        }

        /// <summary>
        /// Clears both flags when the stored row is marked not downloaded, when notifications are
        /// off, or when the versions match and neither stored flag is set. Otherwise it adopts the
        /// new version and takes its flag from the incoming product. Example: versions 1.0 stored
        /// and 1.1 incoming, incoming `ForceUpdate` false, gives version 1.1 with `OptionalUpdate`
        /// true. With equal versions but a stored optional flag of true, the else branch still runs
        /// and keeps the optional state.
        /// </summary>
        private void UpdateForceAndOptionalUpdate(DataSet objDataSet, Product oldProduct, Product newProduct)
        {
            bool optionalUpdate = false;
            bool forceUpdate = false;
            DataTable productsTable = objDataSet.Tables["Products"];
            if (productsTable.Rows.Count > 0)
            {
                optionalUpdate = GetOptionalUpdateValue(productsTable, objDataSet);
                forceUpdate = GetForceUpdateValue(productsTable, objDataSet);

            }

            // `Rows[0]` is read here without the row-count guard above. The only caller in this
            // class reaches this point only after finding at least one row. The text check trims
            // and upper-cases the value, so " no " counts as not downloaded.
            if (productsTable.Rows[0]["IsProductDownloaded"].ToString().Trim().ToUpper().Equals("NO") ||
                    Config.ContentUpdateNotification == false ||
                    (oldProduct.Version.Equals(newProduct.Version) && optionalUpdate == false && forceUpdate == false))
            {
                oldProduct.OptionalUpdate = false;
                oldProduct.ForceUpdate = false;
            }
            else
            {
                //Keeps the Optional update behaviour consistent after relaunching Magic
                oldProduct.Version = newProduct.Version;

                // Which flag is set comes only from the incoming product. The stored flags only
                // decide whether this branch is entered.
                if (newProduct.ForceUpdate)
                {
                    oldProduct.OptionalUpdate = false;
                    oldProduct.ForceUpdate = true;
                }
                else
                {
                    oldProduct.OptionalUpdate = true;
                    oldProduct.ForceUpdate = false;
                }

                // Optional / Force update on app startup
                var foundProduct = ProductsViewModel.Instance.Products.FirstOrDefault(p => p.ID == oldProduct.ID);
                // The library entry gets the same flags, so an open library view shows the update
                // state without a reload.
                if(foundProduct!=null)
                {
                    foundProduct.OptionalUpdate = oldProduct.OptionalUpdate;
                    foundProduct.ForceUpdate = oldProduct.ForceUpdate;
                }
            }
        }

        /// <summary>
        /// Reads the first row's `ForceUpdate` column, passes it through `DecodeData`, then parses
        /// it with `Convert.ToBoolean`. An empty column yields false. A decoded text other than
        /// true or false makes `Convert.ToBoolean` throw, which the caller's catch logs.
        /// </summary>
        private bool GetForceUpdateValue(DataTable productsTable, DataSet objDataSet)
        {
            bool forceUpdate = false;
            if (productsTable.Rows.Count != 0 && !string.IsNullOrEmpty(productsTable.Rows[0]["ForceUpdate"].ToString()))
            {
                forceUpdate = Convert.ToBoolean(DatabaseManager.Instance.DecodeData(objDataSet.Tables["Products"].Rows[0]["ForceUpdate"].ToString()));
            }
            return forceUpdate;
        }

        /// <summary>
        /// Works like `GetForceUpdateValue`, but on the `OptionalUpdate` column.
        /// </summary>
        private bool GetOptionalUpdateValue(DataTable productsTable, DataSet objDataSet)
        {
            bool optionalUpdate = false;
            if ((productsTable.Rows.Count != 0) &&
                    (!string.IsNullOrEmpty(productsTable.Rows[0]["OptionalUpdate"].ToString())))
            {
                optionalUpdate = Convert.ToBoolean(DatabaseManager.Instance.DecodeData(objDataSet.Tables["Products"].Rows[0]["OptionalUpdate"].ToString()));
            }
            return optionalUpdate;
        }
        private ProductViewModel GetActualProductViewModel(Product objProductInfo)
        {
            // Audio, external resource, link-like and LTI tool types get their own subclasses.
            // Every other type, including unlisted ones, falls through to the base
            // `ProductViewModel`.
            switch (objProductInfo.Type)
            {
                case ProductType.AUDIO:
                    return new AudioProductViewModel(objProductInfo);
                case ProductType.EXT_RESOURCE:
                    return new ExternalResourceProductViewModel(objProductInfo);
                // A course's assessment entry, like its links, has nothing to download.
                case ProductType.ASSESSMENT:
                case ProductType.LINK:
                case ProductType.WEB_LINK:
                    return new LinkTypeProductViewModel(objProductInfo);
                case ProductType.LTI_TOOL:
                    return new LTIToolProductViewModel(objProductInfo);
            }

            return new ProductViewModel(objProductInfo);
        }

    }
}
