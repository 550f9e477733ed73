// the account stores' lookups and subscriptions under the panels' names (AccountRepositoryNames) are called
// on an account store from every part of the program.
global using static Accounts2.AccountRepositoryNames;
