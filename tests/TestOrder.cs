using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestCollectionOrderer("Tests.TestOrder", "Tests")]
[assembly: TestCaseOrderer("Tests.TestOrder", "Tests")]

namespace Tests
{
    /// <summary>
    /// Runs the test classes, and the tests of each class, in the order of their names: xunit's own
    /// order follows ids made from the assembly's path, so it changed from one checkout to another.
    /// </summary>
    public sealed class TestOrder : ITestCollectionOrderer, ITestCaseOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
        }

        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
        }
    }
}
