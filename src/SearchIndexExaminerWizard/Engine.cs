/*
 * Drives one extraction run. It opens the search index database at the path taken from the
 * settings, gives it the column layout from ColumnInfo, then streams each row to an OutputWriter
 * and reports progress through an event. The expected order of calls is init, then runSearch, then
 * close. abort may run on another thread and shares the abort flag and the index reference under a
 * ReaderWriterLock. Each run ends by writing the extracted and total item counts back into the
 * settings.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Collections;
using System.Threading;
using Belverex;
using Belverex.SearchIndexExaminerWizard.Resources;

namespace Belverex.SearchIndexExaminerWizard
{
        class Engine
        {
            /// <summary>
            /// Assigned in init under the writer lock, so abort, which reads it under the same
            /// lock, sees either null or the new instance.
            /// </summary>
            WinSearchIndex searchIndex = null;
            ColumnInfo columnInfo = null;
            WizardSettings wizardSettings = null;
            /// <summary>
            /// Every acquire waits up to 1,000,000 milliseconds, about 16.7 minutes;
            /// ReaderWriterLock throws ApplicationException if that wait runs out.
            /// </summary>
            ReaderWriterLock locker = new ReaderWriterLock();
            /// <summary>
            /// Set by abort and never cleared, so once it is set every later runSearch stops at its
            /// first row.
            /// </summary>
            bool abortExtraction = false;
            
            public Engine()
            {
            }

            static public bool DemoVersion
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// DemoVersion returns false, so this yields StringTable.ApplicationName; it is used as
            /// the caption of forms and message boxes.
            /// </summary>
            static public string ApplicationName 
            { 
                get
                {
                    if (DemoVersion)
                    {
                        return StringTable.DemoApplicationName;
                    }
                    else
                    {
                        return StringTable.ApplicationName;
                    }
                } 
            }

            /// <summary>
            /// Uses a separate WinSearchIndex, so it works before init and does not touch the
            /// instance used for extraction.
            /// </summary>
            public bool isDatabaseRecoveryNeeded(string fileName)
            {
                WinSearchIndex index = new WinSearchIndex();
                return index.isDatabaseRecoveryNeeded(fileName);
            }

            /// <summary>
            /// The index object is published before open is called, so an abort during a long open
            /// reaches it through stopOpening.
            /// </summary>
            public void init(WizardSettings theSettings)
            {
                wizardSettings = theSettings;
                locker.AcquireWriterLock(1000000);
                searchIndex = new WinSearchIndex();
                locker.ReleaseWriterLock();           
                
                string path = wizardSettings.getTargetDatabasePath();
                searchIndex.open(path);

                columnInfo = new ColumnInfo(wizardSettings.ExtractContent);

                // Set after open from the copy that ColumnsSet returns; this fixes the element
                // order of every row the index yields.
                searchIndex.Columns = columnInfo.ColumnsSet;
            }

            public void close()
            {
                searchIndex.Close();
            }

            /// <summary>
            /// Sets the flag and, if init has already created the index, stops its opening;
            /// runSearch sees the flag at its next row.
            /// </summary>
            public void abort()
            {
                locker.AcquireWriterLock(1000000);
                abortExtraction = true;
                if (searchIndex != null)
                {
                    searchIndex.stopOpening();
                }
                locker.ReleaseWriterLock();
            }

            public void runSearch(OutputWriter outputWriter)
            {
                // begin runs outside the try, so if it throws, end is not called and the
                // statistics in the finally block are not updated.
                outputWriter.begin(columnInfo);
                DateTime start = DateTime.Now;
                uint totalItems = 0;
                uint extractedItems = 0;
                bool thereWasAnException = false;
                try
                {
                    foreach (ArrayList dataRow in searchIndex)
                    {
                        // The flag is copied under the reader lock and tested after release, so
                        // the lock is not held while output is written.
                        locker.AcquireReaderLock(1000000);
                        bool localabortExtraction = abortExtraction;
                        locker.ReleaseReaderLock();
                        if (localabortExtraction)
                        {
                            break;
                        }
                        totalItems++;
                        // Completion fraction; 1 when the index reports zero rows, which avoids
                        // dividing by zero.
                        double currentValue = searchIndex.RowsCount == 0 ? 1 : ((double)totalItems / searchIndex.RowsCount);
                        if (totalItems % 200 == 0)
                        {
                            TimeSpan passedTime = DateTime.Now - start;

                            // Remaining time is elapsed time divided by the fraction, minus
                            // elapsed time. Example: 200 of 1000 rows after 10 s gives 0.2, a 50 s
                            // total and 40 s remaining.
                            TimeSpan estimation = new TimeSpan((long)(passedTime.Ticks / currentValue));
                            estimation -= passedTime;

                            if (totalItems != searchIndex.RowsCount)
                            {
                                RaiseUpdateStatistics(currentValue, estimation);
                            }
                        }
                        // Null rows still count toward totalItems and the progress fraction, but
                        // they are neither written nor counted as extracted.
                        if (dataRow == null)
                        {
                            continue;
                        }
                        outputWriter.nextRow(dataRow);
                        extractedItems++;
                    }
                }
                catch (System.Exception)
                {
                    thereWasAnException = true;
                    throw;
                }
                finally
                {
                    try
                    {
                        outputWriter.end();
                    }
                    catch (System.Exception)
                    {
                        // If the loop already threw, an exception from end is swallowed so the
                        // first exception propagates; otherwise the exception from end is
                        // rethrown.
                        if (!thereWasAnException)
                        {
                            throw;
                        }
                    }
                    finally
                    {
                        // Runs on success, on abort and on failure; ItemsTotal is the index row
                        // count, not the number of rows visited.
                        wizardSettings.ItemsExtracted = extractedItems;
                        wizardSettings.ItemsTotal = searchIndex.RowsCount;

                        RaiseUpdateStatistics(1, new TimeSpan(0));
                    }
                }
            }

            //increment statistics
            public delegate void UpdateStatisticsHandler(object sender, Double value, TimeSpan estimation);
            public event UpdateStatisticsHandler OnUpdateStatistics;
            protected void RaiseUpdateStatistics(Double completion, TimeSpan completionEstimation)
            {
                OnUpdateStatistics(this, completion, completionEstimation);
            }

            /// <summary>
            /// Returns 0 until init has created the index; the same holds for getDatabaseVersion.
            /// </summary>
            public uint getJetVersion()
            {
                if (searchIndex == null)
                {
                    return 0;
                }
                return searchIndex.getJetVersion();
            }
            public ulong getDatabaseVersion()
            {
                if (searchIndex == null)
                {
                    return 0;
                }
                return searchIndex.getDatabaseVersion();
            }
        }
}
