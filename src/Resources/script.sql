create table Users(
    Id integer primary key autoincrement,
    Name text,
    Pad text,
    Status integer,
    IsAdmin integer,
    Money real,
    LastDate text,
    CreateDate text
);
create table Journals(
    Id integer primary key autoincrement,
    Name text,
    DateTime text,
    Money real,
    Company text,
    [Index] integer,
    CreateDate text
);
create table Tellers(
    Id integer primary key autoincrement,
    DateTime text,
    TellerType integer,
    TellerId integer,
    [Desc] text,
    Money real,
    TMoney real,
    UserId integer,
    AttachNum integer,
    CreateDate text,
    JournalId integer
);
create table Summarys(
    Id integer primary key autoincrement,
    Name text,
    CreateDate text
);
create table Admins(
    Id integer primary key autoincrement,
    Name text,
    Value text,
    CreateDate text
);
