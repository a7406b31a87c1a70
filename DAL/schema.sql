-- Tables that the Shared and SharedWesing sources read (SQL Server; the stand-in takes it too).
create table Shared (
    Id int primary key,
    Name nvarchar(200),
    Artist nvarchar(200),
    Album nvarchar(200),
    PicUrl nvarchar(500),
    Url nvarchar(500),
    Lrc nvarchar(4000),
    [Group] nvarchar(100)
);
-- One row for each work, in the order of KgHelper's song.sql insert values.
create table Wesing (
    ShareId nvarchar(50),
    Title nvarchar(200),
    Singer nvarchar(200)
);
